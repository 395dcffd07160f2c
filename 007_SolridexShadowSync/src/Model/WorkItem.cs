namespace Solridex.ShadowSync.Model
{
	public partial class WorkItem
	{
		#region Properties (57)

		/// <summary>
		/// Gets/Sets IsCompleted.
		/// </summary>
		public bool? IsCompleted { get; set; }

		/// <summary>
		/// Gets/Sets IsInvalidated.
		/// </summary>
		public bool? IsInvalidated { get; set; }

		/// <summary>
		/// Gets/Sets IsRepooled.
		/// </summary>
		public bool? IsRepooled { get; set; }

		/// <summary>
		/// Gets/Sets IsModified.
		/// </summary>
		public bool? IsModified { get; set; }

		/// <summary>
		/// Gets/Sets Client.
		/// </summary>
		public System.Uri Client { get; set; }

		/// <summary>
		/// Gets/Sets Author.
		/// </summary>
		public System.Uri Author { get; set; }

		/// <summary>
		/// Gets/Sets Location.
		/// </summary>
		public System.Uri Location { get; set; }

		/// <summary>
		/// Gets/Sets DocumentType.
		/// </summary>
		public System.Uri DocumentType { get; set; }

		/// <summary>
		/// Gets/Sets PatientLetter.
		/// </summary>
		public System.Uri PatientLetter { get; set; }

		/// <summary>
		/// Gets/Sets HeaderConfiguration.
		/// </summary>
		public System.Uri HeaderConfiguration { get; set; }

		/// <summary>
		/// Gets/Sets DateDictated.
		/// </summary>
		public System.DateTimeOffset? DateDictated { get; set; }

		/// <summary>
		/// Gets/Sets AppointmentDate.
		/// </summary>
		public System.DateTimeOffset? AppointmentDate { get; set; }

		/// <summary>
		/// Gets/Sets Patient.
		/// </summary>
		public Patient Patient { get; set; }

		/// <summary>
		/// Gets/Sets Comments.
		/// </summary>
		public string Comments { get; set; }

		/// <summary>
		/// Gets/Sets TranscriptionID.
		/// </summary>
		public int? TranscriptionID { get; set; }

		/// <summary>
		/// Gets/Sets OriginalTranscriptionID.
		/// </summary>
		public int? OriginalTranscriptionID { get; set; }

		/// <summary>
		/// Gets/Sets AppendTranscriptionID.
		/// </summary>
		public int? AppendTranscriptionID { get; set; }

		/// <summary>
		/// Gets/Sets CorrectionTranscriptionID.
		/// </summary>
		public int? CorrectionTranscriptionID { get; set; }

		/// <summary>
		/// Gets/Sets Priority.
		/// </summary>
		public int? Priority { get; set; }

		/// <summary>
		/// Gets/Sets DateDictationReceived.
		/// </summary>
		public System.DateTimeOffset? DateDictationReceived { get; set; }

		/// <summary>
		/// Gets/Sets DueDate.
		/// </summary>
		public System.DateTimeOffset? DueDate { get; set; }

		/// <summary>
		/// Gets/Sets DictationLength.
		/// </summary>
		public System.TimeSpan? DictationLength { get; set; }

		/// <summary>
		/// Gets/Sets ReceiptCode.
		/// </summary>
		public string ReceiptCode { get; set; }

		/// <summary>
		/// Gets/Sets WorkflowOverride.
		/// </summary>
		public System.Uri WorkflowOverride { get; set; }

		/// <summary>
		/// Gets/Sets IsMarkedForClientReview.
		/// </summary>
		public bool? IsMarkedForClientReview { get; set; }

		/// <summary>
		/// Gets/Sets IsMarkedForQA.
		/// </summary>
		public bool? IsMarkedForQA { get; set; }

		/// <summary>
		/// Gets/Sets QARatingsAreFeedbackOnly.
		/// </summary>
		public bool? QARatingsAreFeedbackOnly { get; set; }

		/// <summary>
		/// Gets/Sets WasSplit.
		/// </summary>
		public bool? WasSplit { get; set; }

		/// <summary>
		/// Gets/Sets ContentType.
		/// </summary>
		public System.Uri ContentType { get; set; }

		/// <summary>
		/// Gets/Sets TotalIdleTime.
		/// </summary>
		public System.TimeSpan? TotalIdleTime { get; set; }

		/// <summary>
		/// Gets/Sets InitialIdleTime.
		/// </summary>
		public System.TimeSpan? InitialIdleTime { get; set; }

		/// <summary>
		/// Gets/Sets TotalActiveTime.
		/// </summary>
		public System.TimeSpan? TotalActiveTime { get; set; }

		/// <summary>
		/// Gets/Sets AutoTextCharacters.
		/// </summary>
		public int? AutoTextCharacters { get; set; }

		/// <summary>
		/// Gets/Sets TemplateQTVisibleCharacters.
		/// </summary>
		public int? TemplateQTVisibleCharacters { get; set; }

		/// <summary>
		/// Gets/Sets TemplateQTNonVisibleCharacters.
		/// </summary>
		public int? TemplateQTNonVisibleCharacters { get; set; }

		/// <summary>
		/// Gets/Sets DictationIndex.
		/// </summary>
		public System.TimeSpan? DictationIndex { get; set; }

		/// <summary>
		/// Gets/Sets Description.
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// Gets/Sets AdmitDate.
		/// </summary>
		public System.DateTimeOffset? AdmitDate { get; set; }

		/// <summary>
		/// Gets/Sets DischargeDate.
		/// </summary>
		public System.DateTimeOffset? DischargeDate { get; set; }

		/// <summary>
		/// Gets/Sets AccountNumber.
		/// </summary>
		public string AccountNumber { get; set; }

		/// <summary>
		/// Gets/Sets Bed.
		/// </summary>
		public string Bed { get; set; }

		/// <summary>
		/// Gets/Sets Floor.
		/// </summary>
		public string Floor { get; set; }

		/// <summary>
		/// Gets/Sets PatientLocation.
		/// </summary>
		public string PatientLocation { get; set; }

		/// <summary>
		/// Gets/Sets Tags.
		/// </summary>
		public System.Collections.Generic.List<string> Tags { get; set; }

		/// <summary>
		/// Gets/Sets AdditionalAuthenticators.
		/// </summary>
		public System.Collections.Generic.List<Authentication> AdditionalAuthenticators { get; set; }

		/// <summary>
		/// Gets/Sets Associates.
		/// </summary>
		public System.Collections.Generic.List<Associate> Associates { get; set; }

		/// <summary>
		/// Gets/Sets OptionalVariables.
		/// </summary>
		public System.Collections.Generic.List<OptionalVariable> OptionalVariables { get; set; }

		/// <summary>
		/// Gets/Sets QAFeedbackRatings.
		/// </summary>
		public System.Collections.Generic.List<QAFeedbackRating> QAFeedbackRatings { get; set; }

		/// <summary>
		/// Gets/Sets PoolSettings.
		/// </summary>
		public PoolSettings PoolSettings { get; set; }

		/// <summary>
		/// Gets/Sets QARatingSettings.
		/// </summary>
		public QARatingSettings QARatingSettings { get; set; }

		/// <summary>
		/// Gets/Sets Initials.
		/// </summary>
		public string Initials { get; set; }

		/// <summary>
		/// Gets/Sets PatientVisit.
		/// </summary>
		public PatientVisit PatientVisit { get; set; }

		/// <summary>
		/// Gets/Sets PatientOrders.
		/// </summary>
		public System.Collections.Generic.List<PatientOrder> PatientOrders { get; set; }

		/// <summary>
		/// Gets/Sets Dictation.
		/// </summary>
		public DictationInfo Dictation { get; set; }

		/// <summary>
		/// Gets/Sets AudioPlayed.
		/// </summary>
		public bool? AudioPlayed { get; set; }

		/// <summary>
		/// Gets/Sets AudioPlayedFully.
		/// </summary>
		public bool? AudioPlayedFully { get; set; }

		/// <summary>
		/// Gets/Sets Data.
		/// </summary>
		public UserFieldsConstruct Data { get; set; }

		#endregion Properties
	}
}

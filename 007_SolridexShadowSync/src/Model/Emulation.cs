namespace Solridex.ShadowSync.Model
{
	public partial class Emulation
	{
		#region Properties (51)

		/// <summary>
		/// Gets/Sets EmulationId.
		/// </summary>
		public int? EmulationId { get; set; }

		/// <summary>
		/// Gets/Sets Description.
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// Gets/Sets KeyHearInfo.
		/// </summary>
		public string KeyHearInfo { get; set; }

		/// <summary>
		/// Gets/Sets KeyRecord.
		/// </summary>
		public string KeyRecord { get; set; }

		/// <summary>
		/// Gets/Sets KeyPlay.
		/// </summary>
		public string KeyPlay { get; set; }

		/// <summary>
		/// Gets/Sets KeyStop.
		/// </summary>
		public string KeyStop { get; set; }

		/// <summary>
		/// Gets/Sets KeyRewind.
		/// </summary>
		public string KeyRewind { get; set; }

		/// <summary>
		/// Gets/Sets KeyFastForward.
		/// </summary>
		public string KeyFastForward { get; set; }

		/// <summary>
		/// Gets/Sets KeyInsert.
		/// </summary>
		public string KeyInsert { get; set; }

		/// <summary>
		/// Gets/Sets KeyToStart.
		/// </summary>
		public string KeyToStart { get; set; }

		/// <summary>
		/// Gets/Sets KeyToEnd.
		/// </summary>
		public string KeyToEnd { get; set; }

		/// <summary>
		/// Gets/Sets KeyHelp.
		/// </summary>
		public string KeyHelp { get; set; }

		/// <summary>
		/// Gets/Sets KeyCancel.
		/// </summary>
		public string KeyCancel { get; set; }

		/// <summary>
		/// Gets/Sets KeyDone.
		/// </summary>
		public string KeyDone { get; set; }

		/// <summary>
		/// Gets/Sets KeyCommand.
		/// </summary>
		public string KeyCommand { get; set; }

		/// <summary>
		/// Gets/Sets KeyA.
		/// </summary>
		public string KeyA { get; set; }

		/// <summary>
		/// Gets/Sets KeyB.
		/// </summary>
		public string KeyB { get; set; }

		/// <summary>
		/// Gets/Sets KeyC.
		/// </summary>
		public string KeyC { get; set; }

		/// <summary>
		/// Gets/Sets KeyD.
		/// </summary>
		public string KeyD { get; set; }

		/// <summary>
		/// Gets/Sets KeyInsertMode.
		/// </summary>
		public string KeyInsertMode { get; set; }

		/// <summary>
		/// Gets/Sets KeyOverwrite.
		/// </summary>
		public string KeyOverwrite { get; set; }

		/// <summary>
		/// Gets/Sets KeyPending.
		/// </summary>
		public string KeyPending { get; set; }

		/// <summary>
		/// Gets/Sets KeyNextPatient.
		/// </summary>
		public string KeyNextPatient { get; set; }

		/// <summary>
		/// Gets/Sets UseWorkType.
		/// </summary>
		public bool? UseWorkType { get; set; }

		/// <summary>
		/// Gets/Sets UsePatientID.
		/// </summary>
		public bool? UsePatientID { get; set; }

		/// <summary>
		/// Gets/Sets RequireWorkType.
		/// </summary>
		public bool? RequireWorkType { get; set; }

		/// <summary>
		/// Gets/Sets ExtraPrompt.
		/// </summary>
		public string ExtraPrompt { get; set; }

		/// <summary>
		/// Gets/Sets ExtraPromptTag.
		/// </summary>
		public string ExtraPromptTag { get; set; }

		/// <summary>
		/// Gets/Sets UseLocation.
		/// </summary>
		public bool? UseLocation { get; set; }

		/// <summary>
		/// Gets/Sets IsDictationReviewEnabled.
		/// </summary>
		public bool? IsDictationReviewEnabled { get; set; }

		/// <summary>
		/// Gets/Sets WorkTypeSort.
		/// </summary>
		public int? WorkTypeSort { get; set; }

		/// <summary>
		/// Gets/Sets LocationSort.
		/// </summary>
		public int? LocationSort { get; set; }

		/// <summary>
		/// Gets/Sets PatientIDSort.
		/// </summary>
		public int? PatientIDSort { get; set; }

		/// <summary>
		/// Gets/Sets ExtraPromptSort.
		/// </summary>
		public int? ExtraPromptSort { get; set; }

		/// <summary>
		/// Gets/Sets DefaultRecordingMethod.
		/// </summary>
		public RecordingMethod DefaultRecordingMethod { get; set; }

		/// <summary>
		/// Gets/Sets MenuDelaySeconds.
		/// </summary>
		public int? MenuDelaySeconds { get; set; }

		/// <summary>
		/// Gets/Sets IsMenuBeepEnabled.
		/// </summary>
		public bool? IsMenuBeepEnabled { get; set; }

		/// <summary>
		/// Gets/Sets KeyContinuousRewind.
		/// </summary>
		public string KeyContinuousRewind { get; set; }

		/// <summary>
		/// Gets/Sets KeyContinuousFastForward.
		/// </summary>
		public string KeyContinuousFastForward { get; set; }

		/// <summary>
		/// Gets/Sets RewindSeconds.
		/// </summary>
		public int? RewindSeconds { get; set; }

		/// <summary>
		/// Gets/Sets FastForwardSeconds.
		/// </summary>
		public int? FastForwardSeconds { get; set; }

		/// <summary>
		/// Gets/Sets IsMenuEnabled.
		/// </summary>
		public bool? IsMenuEnabled { get; set; }

		/// <summary>
		/// Gets/Sets IsStopPromptEnabled.
		/// </summary>
		public bool? IsStopPromptEnabled { get; set; }

		/// <summary>
		/// Gets/Sets MinimumToneLengthMilliseconds.
		/// </summary>
		public int? MinimumToneLengthMilliseconds { get; set; }

		/// <summary>
		/// Gets/Sets StopOnAllTones.
		/// </summary>
		public bool? StopOnAllTones { get; set; }

		/// <summary>
		/// Gets/Sets PlayReceiptCode.
		/// </summary>
		public bool? PlayReceiptCode { get; set; }

		/// <summary>
		/// Gets/Sets PromptForListenLocation.
		/// </summary>
		public bool? PromptForListenLocation { get; set; }

		/// <summary>
		/// Gets/Sets RecordingSilenceSeconds.
		/// </summary>
		public int? RecordingSilenceSeconds { get; set; }

		/// <summary>
		/// Gets/Sets RecordingTrimSilence.
		/// </summary>
		public bool? RecordingTrimSilence { get; set; }

		/// <summary>
		/// Gets/Sets RecordingGainControl.
		/// </summary>
		public int? RecordingGainControl { get; set; }

		/// <summary>
		/// Gets/Sets RecordingVolume.
		/// </summary>
		public int? RecordingVolume { get; set; }

		#endregion Properties
	}
}

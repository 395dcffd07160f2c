/*
 * Defines a fixed table of integer action codes as constants and converts between codes and names
 * in both directions. GetValue upper-cases a name with the invariant culture and switches on
 * upper-case string labels to return the matching constant. GetName switches on the integer and
 * returns the constant's identifier exactly as spelled. GetNames lazily yields GetName for each
 * constant in declaration order. Nothing ties the constants, the labels, the cases and the yield
 * lines together, so each new code needs a constant, an upper-case GetValue label, a GetName case
 * and a GetNames line; for instance 'CheckedOut' goes to 2 and back to 'CheckedOut'.
 */
using System;
using System.Collections.Generic;

namespace Solridex.InSync.Common
{
    /// <summary>
    /// Every member is static and the class holds no mutable state, so the three lookups depend
    /// only on the constants below. Because these are const fields, C# compiles their values into
    /// any code that references them, so changing a number here reaches other assemblies only after
    /// they are rebuilt.
    /// </summary>
    public static class LogActions
    {
        /// <summary>
        /// The declarations are not in ascending order, so a constant's position in the file says
        /// nothing about its value; the jump from 3 here to 118 on the next constant shows this.
        /// </summary>
        public const int Received = 1;
        public const int CheckedOut = 2;
        public const int CheckedIn = 3;

        /// <summary>
        /// FaxResent is 118 and FaxCleared is 119, yet RecountLines (116) and MobileLoginiPhone
        /// (117) are declared after them; only the GetName switch keeps the codes in numeric order.
        /// </summary>
        public const int FaxResent = 118;
        public const int FaxCleared = 119;
        public const int RecountLines = 116;
        public const int MobileLoginiPhone = 117;
        /// <summary>
        /// From ExportTriggered at 120 down to WorkflowConfigurationMoveFINAL2 at 136, the values
        /// run consecutively with one value per constant and no gaps.
        /// </summary>
        public const int ExportTriggered = 120;
        public const int ExportRendered = 121;
        public const int ExportRenderingError = 122;
        public const int ExportRetrieved = 123;
        public const int ExportDelivered = 124;
        public const int ExportDeliveryError = 125;
        public const int ExportDownloaded = 126;
        public const int ShadowLinkDeliveryMethodOK = 127;
        public const int ShadowLinkDeliveryMethodError = 128;
        public const int ManualExport = 129;
        public const int ExportRuleCheckError = 130;
        /// <summary>
        /// These six constants differ only in their suffix, and GetValue tells them apart by the
        /// full upper-cased string; for example, 'workflowconfigurationmovefinal2' gives 136.
        /// </summary>
        public const int WorkflowConfigurationMoveREVIEW1 = 131;
        public const int WorkflowConfigurationMoveREVIEW2 = 132;
        public const int WorkflowConfigurationMovePRELIM = 133;
        public const int WorkflowConfigurationMoveREFERRAL = 134;
        public const int WorkflowConfigurationMoveFINAL1 = 135;
        public const int WorkflowConfigurationMoveFINAL2 = 136;
        /// <summary>
        /// ServiceAccountLogin is 138, so after FINAL2 at 136 the numbering skips one value before
        /// continuing.
        /// </summary>
        public const int ServiceAccountLogin = 138;
        public const int MobileLoginAndroid = 139;
        public const int AssociateEdited = 140;
        public const int SubmittoVREngineFailed = 141;
        public const int DictationSaved = 142;
        /// <summary>
        /// InTouchAccountLogin is 144. The value 143 between DictationSaved (142) and this constant
        /// belongs to WeakSecuritySettings, which is declared on its own after both blocks.
        /// </summary>
        public const int InTouchAccountLogin = 144;
        public const int InTouchUserLogin = 145;
        public const int TrimmedSilence = 146;
        public const int SubmittedtoASREngine = 147;
        public const int ASRTranscribed = 148;
        public const int ASRFinalized = 149;
        public const int CanceledfromASREngine = 150;
        /// <summary>
        /// ASRTraining is 153. The two values between CanceledfromASREngine (150) and this
        /// constant, 151 and 152, are declared near the end of the second block as
        /// SubmittoASREngineFailed and ASRRejected.
        /// </summary>
        public const int ASRTraining = 153;
        public const int ManagerRejectedDraft = 154;
        public const int MarkedasTest = 155;
        public const int UnmarkedasTest = 156;
        public const int CanceledfromASRSplit = 157;
        /// <summary>
        /// The three AutoCompleted codes take 101 to 103 but are declared out of order, with
        /// REFERRAL (101) last; numerically they fill the gap between Reprocessed (100) and
        /// PrintJobCanceled (104) in the second block.
        /// </summary>
        public const int AutoCompletedFromFINAL1 = 102;
        public const int AutoCompletedFromFINAL2 = 103;
        public const int AutoCompletedFromREFERRAL = 101;
        /// <summary>
        /// NMSConnectorLogin, 158, is the largest value in the table and ends the first block of
        /// declarations; the block below restarts at 4.
        /// </summary>
        public const int NMSConnectorLogin = 158;

        /// <summary>
        /// The second block holds most codes from 4 to 115, plus 151 and 152 at its end, and again
        /// does not run in ascending order. For example, Unassigned (16) is declared after Exported
        /// (43), and Created (47) after FaxonDemandReq (69).
        /// </summary>
        public const int ReceivedCopy = 4;
        public const int Promoted = 5;
        public const int Delivered = 6;
        public const int Returned = 8;
        public const int CompletedFromREVIEW1 = 9;
        public const int Marked = 10;
        public const int ApprovedInPRELIM = 11;
        public const int CompletedFromFINAL1 = 12;
        /// <summary>
        /// Additional (13) through Invalidated (17) are declared with 16 missing from its slot,
        /// because Unassigned is declared further down.
        /// </summary>
        public const int Additional = 13;
        public const int Resubmitted = 14;
        public const int Assigned = 15;
        public const int Invalidated = 17;
        public const int Appended = 18;
        public const int Edited = 20;
        public const int ManagerDelivered = 21;
        /// <summary>
        /// BatchPriorityChg (27), RePooled (32), Viewed (34) and Exported (43) are declared before
        /// the lower numbers between them. The Batch codes 28 to 31 and the Movedto codes 35 to 41
        /// appear in the run that starts at Unassigned.
        /// </summary>
        public const int BatchPriorityChg = 27;
        public const int RePooled = 32;
        public const int Viewed = 34;
        public const int Exported = 43;
        /// <summary>
        /// From Unassigned on, the declarations go mostly upward from 16 to 69 and fill the numbers
        /// skipped above, such as 19, 22 to 26, 28 to 31 and 33.
        /// </summary>
        public const int Unassigned = 16;
        public const int Unappended = 19;
        public const int ManagerChgDetails = 22;
        public const int ManagerInvalidate = 23;
        public const int ManagerReturned = 24;
        public const int ManagerChgStatus = 25;
        public const int CompletedFromPRELIM = 26;
        public const int BatchPoolChg = 28;
        public const int BatchCheckIn = 29;
        public const int BatchQALevelChg = 30;
        public const int BatchInvalidate = 31;
        public const int CheckInUpdated = 33;
        public const int MovedtoInvalid = 35;
        /// <summary>
        /// Only five Movedto codes exist: Invalid, REVIEW1, PRELIM and FINAL1 at 35 to 38, and
        /// Completed at 41. ManagerCheckedIn and ManagerCheckedOut take 39 and 40 between them.
        /// </summary>
        public const int MovedtoREVIEW1 = 36;
        public const int MovedtoPRELIM = 37;
        public const int MovedtoFINAL1 = 38;
        public const int ManagerCheckedIn = 39;
        public const int ManagerCheckedOut = 40;
        public const int MovedtoCompleted = 41;
        public const int AwaitingAppend = 42;
        public const int MarkedasExported = 44;
        public const int UnmarkedasExported = 45;
        public const int UnsuccessfulEdit = 46;
        public const int HeaderUpdated = 48;
        public const int CommentChanged = 49;
        public const int ChangedUser = 50;
        public const int Printed = 51;
        public const int CreatedbyTemplate = 52;
        public const int CompletedFromPRELIMwithTemplate = 53;
        public const int CompletedFromREFERRAL = 54;
        /// <summary>
        /// The Login codes are spread across the table: 55 and 57 to 61 here, and 117, 138, 139,
        /// 144, 145 and 158 in the first block. Code that needs every login action therefore cannot
        /// test a single numeric range.
        /// </summary>
        public const int InScribeLogin = 55;
        /// <summary>
        /// The Fax codes are split the same way: 56, 62 to 64, 69 and 96 in this block, and 118 and
        /// 119 in the first.
        /// </summary>
        public const int FaxCreated = 56;
        public const int InSyncLogin = 57;
        public const int InSyncLiteLogin = 58;
        public const int InScribeLiteLogin = 59;
        public const int InQuiryLogin = 60;
        public const int InCommandLogin = 61;
        public const int FaxCreateFailed = 62;
        public const int FaxSendSucceeded = 63;
        public const int FaxSendFailed = 64;
        public const int MissingTranText = 65;
        public const int Restored = 66;
        public const int CompletedFromREVIEW2 = 67;
        public const int CompletedFromFINAL2 = 68;
        public const int FaxonDemandReq = 69;
        /// <summary>
        /// Created is 47 but is declared between 69 and 70. GetName places it at its numeric
        /// position after UnsuccessfulEdit (46), while GetValue and GetNames list it here in
        /// declaration order.
        /// </summary>
        public const int Created = 47;
        /// <summary>
        /// From DiscountsSuspended at 70 the values run consecutively to ExportSenttoEMR at 88.
        /// After that the next value is 90, because AutoCheckedIn (89) is declared later.
        /// </summary>
        public const int DiscountsSuspended = 70;
        public const int DiscountsReinstated = 71;
        public const int ClientRateSuspended = 72;
        public const int ClientRateUnsuspended = 73;
        public const int WriteFailure = 74;
        public const int ResubmittedforCorrection = 75;
        public const int ExportCheckedOut = 76;
        public const int ExportInvalidated = 77;
        public const int Unarchived = 78;
        public const int PriorVersionRestored = 79;
        public const int SubmittedtoVREngine = 80;
        public const int SelectedforQA = 81;
        public const int MarkedforQA = 82;
        public const int MarkedasStat = 83;
        public const int MarkedasNonStat = 84;
        public const int VRFinalized = 85;
        public const int RemoveFromDoNotCallList = 86;
        public const int ExportSenttoCLIENT = 87;
        public const int ExportSenttoEMR = 88;
        /// <summary>
        /// The values from here to Reprocessed run without gaps from 90 to 100. The next numbers,
        /// 101 to 103, are the AutoCompleted codes in the first block.
        /// </summary>
        public const int VRRejectedQualitytooLow = 90;
        public const int VRBypassingQA = 91;
        public const int CancelledfromVREngine = 92;
        public const int VRTranscribed = 93;
        public const int VRTraining = 94;
        public const int Saved = 95;
        public const int FaxonEditReq = 96;
        public const int DeliveredCorrection = 97;
        public const int HeaderUpdatedCorrection = 98;
        public const int ReceiveTranError = 99;
        public const int Reprocessed = 100;
        /// <summary>
        /// The PrintJob codes take 104 to 109, and the codes from DictationPlayed to QAOverride
        /// take 110 to 115. This completes the run up to RecountLines at 116 in the first block.
        /// </summary>
        public const int PrintJobCanceled = 104;
        public const int PrintJobSucceeded = 105;
        public const int PrintJobQueued = 106;
        public const int PrintJobSpooled = 107;
        public const int PrintJobFailed = 108;
        public const int PrintJobModified = 109;
        public const int DictationPlayed = 110;
        public const int CoverLetterViewed = 111;
        public const int CoverLetterPrinted = 112;
        public const int PatientLetterViewed = 113;
        public const int PatientLetterPrinted = 114;
        public const int QAOverride = 115;
        /// <summary>
        /// AutoCheckedIn is 89 and fills the single gap between ExportSenttoEMR (88) and
        /// VRRejectedQualitytooLow (90).
        /// </summary>
        public const int AutoCheckedIn = 89;
        /// <summary>
        /// SubmittoASREngineFailed (151) and ASRRejected (152) close the gap left in the first
        /// block between CanceledfromASREngine (150) and ASRTraining (153).
        /// </summary>
        public const int SubmittoASREngineFailed = 151;
        public const int ASRRejected = 152;


        /// <summary>
        /// WeakSecuritySettings, 143, is declared apart from both blocks. GetName still places it
        /// at 143 between DictationSaved and InTouchAccountLogin, while GetValue and GetNames put
        /// it last.
        /// </summary>
        public const int WeakSecuritySettings = 143;

        /// <summary>
        /// Returns the code whose constant name matches the argument regardless of letter case, so
        /// 'checkedin' and 'CheckedIn' both give 3. The input is not trimmed or otherwise cleaned,
        /// so ' Received' with a leading space falls through to the default and throws. A null name
        /// throws a NullReferenceException from the ToUpperInvariant call before any label is
        /// tried.
        /// </summary>
        public static int GetValue(string name)
        {
            switch (name.ToUpperInvariant())
            {
                // Each label must be written entirely in upper case, because the input has already
                // been upper-cased and a label with any lower-case letter could never match. C#
                // also rejects two identical labels at compile time, so a name can map to only one
                // code.
                case "RECEIVED": { return Received; }
                case "CHECKEDOUT": { return CheckedOut; }
                case "CHECKEDIN": { return CheckedIn; }
                // The labels follow the declaration order of the constants rather than numeric
                // order, so comparing this list with the declarations line by line shows whether a
                // constant has no label.
                case "FAXRESENT": { return FaxResent; }
                case "FAXCLEARED": { return FaxCleared; }
                case "RECOUNTLINES": { return RecountLines; }
                case "MOBILELOGINIPHONE": { return MobileLoginiPhone; }
                case "EXPORTTRIGGERED": { return ExportTriggered; }
                case "EXPORTRENDERED": { return ExportRendered; }
                case "EXPORTRENDERINGERROR": { return ExportRenderingError; }
                case "EXPORTRETRIEVED": { return ExportRetrieved; }
                case "EXPORTDELIVERED": { return ExportDelivered; }
                case "EXPORTDELIVERYERROR": { return ExportDeliveryError; }
                case "EXPORTDOWNLOADED": { return ExportDownloaded; }
                case "SHADOWLINKDELIVERYMETHODOK": { return ShadowLinkDeliveryMethodOK; }
                case "SHADOWLINKDELIVERYMETHODERROR": { return ShadowLinkDeliveryMethodError; }
                case "MANUALEXPORT": { return ManualExport; }
                case "EXPORTRULECHECKERROR": { return ExportRuleCheckError; }
                // For example, 'WorkflowConfigurationMoveReview1' and
                // 'WORKFLOWCONFIGURATIONMOVEREVIEW1' both reach this label and return 131.
                case "WORKFLOWCONFIGURATIONMOVEREVIEW1": { return WorkflowConfigurationMoveREVIEW1; }
                case "WORKFLOWCONFIGURATIONMOVEREVIEW2": { return WorkflowConfigurationMoveREVIEW2; }
                case "WORKFLOWCONFIGURATIONMOVEPRELIM": { return WorkflowConfigurationMovePRELIM; }
                case "WORKFLOWCONFIGURATIONMOVEREFERRAL": { return WorkflowConfigurationMoveREFERRAL; }
                case "WORKFLOWCONFIGURATIONMOVEFINAL1": { return WorkflowConfigurationMoveFINAL1; }
                case "WORKFLOWCONFIGURATIONMOVEFINAL2": { return WorkflowConfigurationMoveFINAL2; }
                case "SERVICEACCOUNTLOGIN": { return ServiceAccountLogin; }
                case "MOBILELOGINANDROID": { return MobileLoginAndroid; }
                case "ASSOCIATEEDITED": { return AssociateEdited; }
                // This label keeps the constant's 'Submitto' spelling, so
                // 'SubmittedtoVREngineFailed' throws. 'SUBMITTEDTOVRENGINE' further down is a
                // different code, 80.
                case "SUBMITTOVRENGINEFAILED": { return SubmittoVREngineFailed; }
                case "DICTATIONSAVED": { return DictationSaved; }
                case "INTOUCHACCOUNTLOGIN": { return InTouchAccountLogin; }
                case "INTOUCHUSERLOGIN": { return InTouchUserLogin; }
                case "TRIMMEDSILENCE": { return TrimmedSilence; }
                case "SUBMITTEDTOASRENGINE": { return SubmittedtoASREngine; }
                case "ASRTRANSCRIBED": { return ASRTranscribed; }
                case "ASRFINALIZED": { return ASRFinalized; }
                case "CANCELEDFROMASRENGINE": { return CanceledfromASREngine; }
                case "ASRTRAINING": { return ASRTraining; }
                case "MANAGERREJECTEDDRAFT": { return ManagerRejectedDraft; }
                case "MARKEDASTEST": { return MarkedasTest; }
                case "UNMARKEDASTEST": { return UnmarkedasTest; }
                case "CANCELEDFROMASRSPLIT": { return CanceledfromASRSplit; }
                // These three return 102, 103 and 101 in that order, matching the order in which
                // their constants are declared.
                case "AUTOCOMPLETEDFROMFINAL1": { return AutoCompletedFromFINAL1; }
                case "AUTOCOMPLETEDFROMFINAL2": { return AutoCompletedFromFINAL2; }
                case "AUTOCOMPLETEDFROMREFERRAL": { return AutoCompletedFromREFERRAL; }
                case "NMSCONNECTORLOGIN": { return NMSConnectorLogin; }


                // This run of labels mirrors the second block of declarations, starting from
                // ReceivedCopy (4).
                case "RECEIVEDCOPY": { return ReceivedCopy; }
                case "PROMOTED": { return Promoted; }
                case "DELIVERED": { return Delivered; }
                case "RETURNED": { return Returned; }
                case "COMPLETEDFROMREVIEW1": { return CompletedFromREVIEW1; }
                case "MARKED": { return Marked; }
                case "APPROVEDINPRELIM": { return ApprovedInPRELIM; }
                case "COMPLETEDFROMFINAL1": { return CompletedFromFINAL1; }
                case "ADDITIONAL": { return Additional; }
                case "RESUBMITTED": { return Resubmitted; }
                case "ASSIGNED": { return Assigned; }
                case "INVALIDATED": { return Invalidated; }
                case "APPENDED": { return Appended; }
                case "EDITED": { return Edited; }
                case "MANAGERDELIVERED": { return ManagerDelivered; }
                case "BATCHPRIORITYCHG": { return BatchPriorityChg; }
                case "REPOOLED": { return RePooled; }
                case "VIEWED": { return Viewed; }
                case "EXPORTED": { return Exported; }
                case "UNASSIGNED": { return Unassigned; }
                case "UNAPPENDED": { return Unappended; }
                case "MANAGERCHGDETAILS": { return ManagerChgDetails; }
                case "MANAGERINVALIDATE": { return ManagerInvalidate; }
                case "MANAGERRETURNED": { return ManagerReturned; }
                case "MANAGERCHGSTATUS": { return ManagerChgStatus; }
                case "COMPLETEDFROMPRELIM": { return CompletedFromPRELIM; }
                case "BATCHPOOLCHG": { return BatchPoolChg; }
                case "BATCHCHECKIN": { return BatchCheckIn; }
                case "BATCHQALEVELCHG": { return BatchQALevelChg; }
                case "BATCHINVALIDATE": { return BatchInvalidate; }
                case "CHECKINUPDATED": { return CheckInUpdated; }
                case "MOVEDTOINVALID": { return MovedtoInvalid; }
                case "MOVEDTOREVIEW1": { return MovedtoREVIEW1; }
                case "MOVEDTOPRELIM": { return MovedtoPRELIM; }
                case "MOVEDTOFINAL1": { return MovedtoFINAL1; }
                case "MANAGERCHECKEDIN": { return ManagerCheckedIn; }
                case "MANAGERCHECKEDOUT": { return ManagerCheckedOut; }
                case "MOVEDTOCOMPLETED": { return MovedtoCompleted; }
                case "AWAITINGAPPEND": { return AwaitingAppend; }
                case "MARKEDASEXPORTED": { return MarkedasExported; }
                case "UNMARKEDASEXPORTED": { return UnmarkedasExported; }
                case "UNSUCCESSFULEDIT": { return UnsuccessfulEdit; }
                case "HEADERUPDATED": { return HeaderUpdated; }
                case "COMMENTCHANGED": { return CommentChanged; }
                case "CHANGEDUSER": { return ChangedUser; }
                case "PRINTED": { return Printed; }
                case "CREATEDBYTEMPLATE": { return CreatedbyTemplate; }
                case "COMPLETEDFROMPRELIMWITHTEMPLATE": { return CompletedFromPRELIMwithTemplate; }
                case "COMPLETEDFROMREFERRAL": { return CompletedFromREFERRAL; }
                case "INSCRIBELOGIN": { return InScribeLogin; }
                case "FAXCREATED": { return FaxCreated; }
                case "INSYNCLOGIN": { return InSyncLogin; }
                case "INSYNCLITELOGIN": { return InSyncLiteLogin; }
                case "INSCRIBELITELOGIN": { return InScribeLiteLogin; }
                case "INQUIRYLOGIN": { return InQuiryLogin; }
                case "INCOMMANDLOGIN": { return InCommandLogin; }
                case "FAXCREATEFAILED": { return FaxCreateFailed; }
                case "FAXSENDSUCCEEDED": { return FaxSendSucceeded; }
                case "FAXSENDFAILED": { return FaxSendFailed; }
                case "MISSINGTRANTEXT": { return MissingTranText; }
                case "RESTORED": { return Restored; }
                case "COMPLETEDFROMREVIEW2": { return CompletedFromREVIEW2; }
                case "COMPLETEDFROMFINAL2": { return CompletedFromFINAL2; }
                case "FAXONDEMANDREQ": { return FaxonDemandReq; }
                // 'CREATED' sits between FAXONDEMANDREQ and DISCOUNTSSUSPENDED, where the constant
                // is declared, even though it returns 47.
                case "CREATED": { return Created; }
                case "DISCOUNTSSUSPENDED": { return DiscountsSuspended; }
                case "DISCOUNTSREINSTATED": { return DiscountsReinstated; }
                case "CLIENTRATESUSPENDED": { return ClientRateSuspended; }
                case "CLIENTRATEUNSUSPENDED": { return ClientRateUnsuspended; }
                case "WRITEFAILURE": { return WriteFailure; }
                case "RESUBMITTEDFORCORRECTION": { return ResubmittedforCorrection; }
                case "EXPORTCHECKEDOUT": { return ExportCheckedOut; }
                case "EXPORTINVALIDATED": { return ExportInvalidated; }
                case "UNARCHIVED": { return Unarchived; }
                case "PRIORVERSIONRESTORED": { return PriorVersionRestored; }
                case "SUBMITTEDTOVRENGINE": { return SubmittedtoVREngine; }
                case "SELECTEDFORQA": { return SelectedforQA; }
                case "MARKEDFORQA": { return MarkedforQA; }
                case "MARKEDASSTAT": { return MarkedasStat; }
                case "MARKEDASNONSTAT": { return MarkedasNonStat; }
                case "VRFINALIZED": { return VRFinalized; }
                // Each label copies its constant's name letter for letter, so this one has three
                // L's in a row where 'Call' meets 'List'.
                case "REMOVEFROMDONOTCALLLIST": { return RemoveFromDoNotCallList; }
                case "EXPORTSENTTOCLIENT": { return ExportSenttoCLIENT; }
                case "EXPORTSENTTOEMR": { return ExportSenttoEMR; }
                case "VRREJECTEDQUALITYTOOLOW": { return VRRejectedQualitytooLow; }
                case "VRBYPASSINGQA": { return VRBypassingQA; }
                // This label has a double L, while 'CANCELEDFROMASRENGINE' and
                // 'CANCELEDFROMASRSPLIT' have one, each copying its own constant's spelling. As a
                // result, 'CancelledFromASREngine' matches nothing and throws.
                case "CANCELLEDFROMVRENGINE": { return CancelledfromVREngine; }
                case "VRTRANSCRIBED": { return VRTranscribed; }
                case "VRTRAINING": { return VRTraining; }
                case "SAVED": { return Saved; }
                case "FAXONEDITREQ": { return FaxonEditReq; }
                case "DELIVEREDCORRECTION": { return DeliveredCorrection; }
                case "HEADERUPDATEDCORRECTION": { return HeaderUpdatedCorrection; }
                case "RECEIVETRANERROR": { return ReceiveTranError; }
                case "REPROCESSED": { return Reprocessed; }
                case "PRINTJOBCANCELED": { return PrintJobCanceled; }
                case "PRINTJOBSUCCEEDED": { return PrintJobSucceeded; }
                case "PRINTJOBQUEUED": { return PrintJobQueued; }
                case "PRINTJOBSPOOLED": { return PrintJobSpooled; }
                case "PRINTJOBFAILED": { return PrintJobFailed; }
                case "PRINTJOBMODIFIED": { return PrintJobModified; }
                case "DICTATIONPLAYED": { return DictationPlayed; }
                case "COVERLETTERVIEWED": { return CoverLetterViewed; }
                case "COVERLETTERPRINTED": { return CoverLetterPrinted; }
                case "PATIENTLETTERVIEWED": { return PatientLetterViewed; }
                case "PATIENTLETTERPRINTED": { return PatientLetterPrinted; }
                case "QAOVERRIDE": { return QAOverride; }
                case "AUTOCHECKEDIN": { return AutoCheckedIn; }
                case "SUBMITTOASRENGINEFAILED": { return SubmittoASREngineFailed; }
                case "ASRREJECTED": { return ASRRejected; }


                // WeakSecuritySettings has the last label, matching its declaration, and returns
                // 143.
                case "WEAKSECURITYSETTINGS": { return WeakSecuritySettings; }
                // Any string that matches no label ends here, such as a misspelling like
                // 'Recieved' or a name with a space like 'Checked Out'. The exception reports
                // 'name' as the parameter.
                default: throw new ArgumentOutOfRangeException("name");
            }
        }

        /// <summary>
        /// Returns the constant's identifier exactly as declared, mixed case included: 47 gives
        /// 'Created' and 2 gives 'CheckedOut'. Passing that string to GetValue returns the same
        /// number. Because each case label is a constant, the compiler rejects two listed constants
        /// that share a value, so this switch is where duplicate codes would surface.
        /// </summary>
        public static string GetName(int value)
        {
            // These cases are in order of value, and the values that are skipped show where the
            // table has no entry. Values 0, 7, 137, negative numbers and anything above 158 all
            // reach the default case.
            switch (value)
            {
                // Each returned string is typed separately from the constant's identifier, so
                // renaming a constant leaves its old text here and in GetValue's label until both
                // are edited.
                case Received: { return "Received"; }
                case CheckedOut: { return "CheckedOut"; }
                case CheckedIn: { return "CheckedIn"; }
                case ReceivedCopy: { return "ReceivedCopy"; }
                case Promoted: { return "Promoted"; }
                case Delivered: { return "Delivered"; }
                case Returned: { return "Returned"; }
                case CompletedFromREVIEW1: { return "CompletedFromREVIEW1"; }
                case Marked: { return "Marked"; }
                case ApprovedInPRELIM: { return "ApprovedInPRELIM"; }
                case CompletedFromFINAL1: { return "CompletedFromFINAL1"; }
                case Additional: { return "Additional"; }
                case Resubmitted: { return "Resubmitted"; }
                case Assigned: { return "Assigned"; }
                // Unassigned (16) sits here in numeric order, even though it is declared much
                // later.
                case Unassigned: { return "Unassigned"; }
                case Invalidated: { return "Invalidated"; }
                case Appended: { return "Appended"; }
                case Unappended: { return "Unappended"; }
                case Edited: { return "Edited"; }
                case ManagerDelivered: { return "ManagerDelivered"; }
                case ManagerChgDetails: { return "ManagerChgDetails"; }
                case ManagerInvalidate: { return "ManagerInvalidate"; }
                case ManagerReturned: { return "ManagerReturned"; }
                case ManagerChgStatus: { return "ManagerChgStatus"; }
                case CompletedFromPRELIM: { return "CompletedFromPRELIM"; }
                case BatchPriorityChg: { return "BatchPriorityChg"; }
                case BatchPoolChg: { return "BatchPoolChg"; }
                case BatchCheckIn: { return "BatchCheckIn"; }
                case BatchQALevelChg: { return "BatchQALevelChg"; }
                case BatchInvalidate: { return "BatchInvalidate"; }
                case RePooled: { return "RePooled"; }
                case CheckInUpdated: { return "CheckInUpdated"; }
                case Viewed: { return "Viewed"; }
                case MovedtoInvalid: { return "MovedtoInvalid"; }
                case MovedtoREVIEW1: { return "MovedtoREVIEW1"; }
                case MovedtoPRELIM: { return "MovedtoPRELIM"; }
                case MovedtoFINAL1: { return "MovedtoFINAL1"; }
                case ManagerCheckedIn: { return "ManagerCheckedIn"; }
                case ManagerCheckedOut: { return "ManagerCheckedOut"; }
                case MovedtoCompleted: { return "MovedtoCompleted"; }
                case AwaitingAppend: { return "AwaitingAppend"; }
                case Exported: { return "Exported"; }
                case MarkedasExported: { return "MarkedasExported"; }
                case UnmarkedasExported: { return "UnmarkedasExported"; }
                case UnsuccessfulEdit: { return "UnsuccessfulEdit"; }
                case Created: { return "Created"; }
                case HeaderUpdated: { return "HeaderUpdated"; }
                case CommentChanged: { return "CommentChanged"; }
                case ChangedUser: { return "ChangedUser"; }
                case Printed: { return "Printed"; }
                case CreatedbyTemplate: { return "CreatedbyTemplate"; }
                case CompletedFromPRELIMwithTemplate: { return "CompletedFromPRELIMwithTemplate"; }
                case CompletedFromREFERRAL: { return "CompletedFromREFERRAL"; }
                case InScribeLogin: { return "InScribeLogin"; }
                case FaxCreated: { return "FaxCreated"; }
                case InSyncLogin: { return "InSyncLogin"; }
                case InSyncLiteLogin: { return "InSyncLiteLogin"; }
                case InScribeLiteLogin: { return "InScribeLiteLogin"; }
                case InQuiryLogin: { return "InQuiryLogin"; }
                case InCommandLogin: { return "InCommandLogin"; }
                case FaxCreateFailed: { return "FaxCreateFailed"; }
                case FaxSendSucceeded: { return "FaxSendSucceeded"; }
                case FaxSendFailed: { return "FaxSendFailed"; }
                case MissingTranText: { return "MissingTranText"; }
                case Restored: { return "Restored"; }
                case CompletedFromREVIEW2: { return "CompletedFromREVIEW2"; }
                case CompletedFromFINAL2: { return "CompletedFromFINAL2"; }
                case FaxonDemandReq: { return "FaxonDemandReq"; }
                case DiscountsSuspended: { return "DiscountsSuspended"; }
                case DiscountsReinstated: { return "DiscountsReinstated"; }
                case ClientRateSuspended: { return "ClientRateSuspended"; }
                case ClientRateUnsuspended: { return "ClientRateUnsuspended"; }
                case WriteFailure: { return "WriteFailure"; }
                case ResubmittedforCorrection: { return "ResubmittedforCorrection"; }
                case ExportCheckedOut: { return "ExportCheckedOut"; }
                case ExportInvalidated: { return "ExportInvalidated"; }
                case Unarchived: { return "Unarchived"; }
                case PriorVersionRestored: { return "PriorVersionRestored"; }
                case SubmittedtoVREngine: { return "SubmittedtoVREngine"; }
                case SelectedforQA: { return "SelectedforQA"; }
                case MarkedforQA: { return "MarkedforQA"; }
                case MarkedasStat: { return "MarkedasStat"; }
                case MarkedasNonStat: { return "MarkedasNonStat"; }
                case VRFinalized: { return "VRFinalized"; }
                case RemoveFromDoNotCallList: { return "RemoveFromDoNotCallList"; }
                case ExportSenttoCLIENT: { return "ExportSenttoCLIENT"; }
                case ExportSenttoEMR: { return "ExportSenttoEMR"; }
                // AutoCheckedIn (89) appears here between ExportSenttoEMR (88) and
                // VRRejectedQualitytooLow (90), although it is declared near the end.
                case AutoCheckedIn: { return "AutoCheckedIn"; }
                case VRRejectedQualitytooLow: { return "VRRejectedQualitytooLow"; }
                case VRBypassingQA: { return "VRBypassingQA"; }
                case CancelledfromVREngine: { return "CancelledfromVREngine"; }
                case VRTranscribed: { return "VRTranscribed"; }
                case VRTraining: { return "VRTraining"; }
                case Saved: { return "Saved"; }
                case FaxonEditReq: { return "FaxonEditReq"; }
                case DeliveredCorrection: { return "DeliveredCorrection"; }
                case HeaderUpdatedCorrection: { return "HeaderUpdatedCorrection"; }
                case ReceiveTranError: { return "ReceiveTranError"; }
                case Reprocessed: { return "Reprocessed"; }
                // Codes 101 to 103 appear here in ascending order, REFERRAL before FINAL1 and
                // FINAL2, which differs from their declaration order.
                case AutoCompletedFromREFERRAL: { return "AutoCompletedFromREFERRAL"; }
                case AutoCompletedFromFINAL1: { return "AutoCompletedFromFINAL1"; }
                case AutoCompletedFromFINAL2: { return "AutoCompletedFromFINAL2"; }
                case PrintJobCanceled: { return "PrintJobCanceled"; }
                case PrintJobSucceeded: { return "PrintJobSucceeded"; }
                case PrintJobQueued: { return "PrintJobQueued"; }
                case PrintJobSpooled: { return "PrintJobSpooled"; }
                case PrintJobFailed: { return "PrintJobFailed"; }
                case PrintJobModified: { return "PrintJobModified"; }
                case DictationPlayed: { return "DictationPlayed"; }
                case CoverLetterViewed: { return "CoverLetterViewed"; }
                case CoverLetterPrinted: { return "CoverLetterPrinted"; }
                case PatientLetterViewed: { return "PatientLetterViewed"; }
                case PatientLetterPrinted: { return "PatientLetterPrinted"; }
                case QAOverride: { return "QAOverride"; }
                // The cases from here on cover 116 to 158. They draw mostly on the first block of
                // declarations but also on 143, 151 and 152, which are declared elsewhere.
                case RecountLines: { return "RecountLines"; }
                case MobileLoginiPhone: { return "MobileLoginiPhone"; }
                case FaxResent: { return "FaxResent"; }
                case FaxCleared: { return "FaxCleared"; }
                case ExportTriggered: { return "ExportTriggered"; }
                case ExportRendered: { return "ExportRendered"; }
                case ExportRenderingError: { return "ExportRenderingError"; }
                case ExportRetrieved: { return "ExportRetrieved"; }
                case ExportDelivered: { return "ExportDelivered"; }
                case ExportDeliveryError: { return "ExportDeliveryError"; }
                case ExportDownloaded: { return "ExportDownloaded"; }
                case ShadowLinkDeliveryMethodOK: { return "ShadowLinkDeliveryMethodOK"; }
                case ShadowLinkDeliveryMethodError: { return "ShadowLinkDeliveryMethodError"; }
                case ManualExport: { return "ManualExport"; }
                case ExportRuleCheckError: { return "ExportRuleCheckError"; }
                case WorkflowConfigurationMoveREVIEW1: { return "WorkflowConfigurationMoveREVIEW1"; }
                case WorkflowConfigurationMoveREVIEW2: { return "WorkflowConfigurationMoveREVIEW2"; }
                case WorkflowConfigurationMovePRELIM: { return "WorkflowConfigurationMovePRELIM"; }
                case WorkflowConfigurationMoveREFERRAL: { return "WorkflowConfigurationMoveREFERRAL"; }
                case WorkflowConfigurationMoveFINAL1: { return "WorkflowConfigurationMoveFINAL1"; }
                case WorkflowConfigurationMoveFINAL2: { return "WorkflowConfigurationMoveFINAL2"; }
                case ServiceAccountLogin: { return "ServiceAccountLogin"; }
                case MobileLoginAndroid: { return "MobileLoginAndroid"; }
                case AssociateEdited: { return "AssociateEdited"; }
                case SubmittoVREngineFailed: { return "SubmittoVREngineFailed"; }
                case DictationSaved: { return "DictationSaved"; }
                // WeakSecuritySettings is matched here at its numeric place, 143, between
                // DictationSaved and InTouchAccountLogin.
                case WeakSecuritySettings: { return "WeakSecuritySettings"; }
                case InTouchAccountLogin: { return "InTouchAccountLogin"; }
                case InTouchUserLogin: { return "InTouchUserLogin"; }
                case TrimmedSilence: { return "TrimmedSilence"; }
                case SubmittedtoASREngine: { return "SubmittedtoASREngine"; }
                case ASRTranscribed: { return "ASRTranscribed"; }
                case ASRFinalized: { return "ASRFinalized"; }
                case CanceledfromASREngine: { return "CanceledfromASREngine"; }
                case SubmittoASREngineFailed: { return "SubmittoASREngineFailed"; }
                case ASRRejected: { return "ASRRejected"; }
                case ASRTraining: { return "ASRTraining"; }
                case ManagerRejectedDraft: { return "ManagerRejectedDraft"; }
                case MarkedasTest: { return "MarkedasTest"; }
                case UnmarkedasTest: { return "UnmarkedasTest"; }
                case CanceledfromASRSplit: { return "CanceledfromASRSplit"; }
                case NMSConnectorLogin: { return "NMSConnectorLogin"; }
                // The exception reports 'value' as the parameter. GetNames depends on this switch,
                // so a constant yielded there without a case here would make enumeration throw
                // partway through, after earlier names had already been returned.
                default: throw new ArgumentOutOfRangeException("value");
            }
        }

        /// <summary>
        /// Lazily produces the constant names in declaration order, not numeric order, so the
        /// sequence starts 'Received', 'CheckedOut', 'CheckedIn', 'FaxResent' and 3 is followed by
        /// 118. Nothing runs until the result is enumerated, and each new enumeration calls GetName
        /// again for every item.
        /// </summary>
        public static IEnumerable<string> GetNames()
        {
            // Each item goes through GetName rather than being a literal, so the yielded text is
            // exactly what GetName returns for that code.
            yield return GetName(Received);
            yield return GetName(CheckedOut);
            yield return GetName(CheckedIn);
            // After the first three codes, the sequence jumps to the first block at 118 and
            // follows that block's order, AutoCompleted names included, up to NMSConnectorLogin.
            yield return GetName(FaxResent);
            yield return GetName(FaxCleared);
            yield return GetName(RecountLines);
            yield return GetName(MobileLoginiPhone);
            yield return GetName(ExportTriggered);
            yield return GetName(ExportRendered);
            yield return GetName(ExportRenderingError);
            yield return GetName(ExportRetrieved);
            yield return GetName(ExportDelivered);
            yield return GetName(ExportDeliveryError);
            yield return GetName(ExportDownloaded);
            yield return GetName(ShadowLinkDeliveryMethodOK);
            yield return GetName(ShadowLinkDeliveryMethodError);
            yield return GetName(ManualExport);
            yield return GetName(ExportRuleCheckError);
            yield return GetName(WorkflowConfigurationMoveREVIEW1);
            yield return GetName(WorkflowConfigurationMoveREVIEW2);
            yield return GetName(WorkflowConfigurationMovePRELIM);
            yield return GetName(WorkflowConfigurationMoveREFERRAL);
            yield return GetName(WorkflowConfigurationMoveFINAL1);
            yield return GetName(WorkflowConfigurationMoveFINAL2);
            yield return GetName(ServiceAccountLogin);
            yield return GetName(MobileLoginAndroid);
            yield return GetName(AssociateEdited);
            yield return GetName(SubmittoVREngineFailed);
            yield return GetName(DictationSaved);
            yield return GetName(InTouchAccountLogin);
            yield return GetName(InTouchUserLogin);
            yield return GetName(TrimmedSilence);
            yield return GetName(SubmittedtoASREngine);
            yield return GetName(ASRTranscribed);
            yield return GetName(ASRFinalized);
            yield return GetName(CanceledfromASREngine);
            yield return GetName(ASRTraining);
            yield return GetName(ManagerRejectedDraft);
            yield return GetName(MarkedasTest);
            yield return GetName(UnmarkedasTest);
            yield return GetName(CanceledfromASRSplit);
            yield return GetName(AutoCompletedFromFINAL1);
            yield return GetName(AutoCompletedFromFINAL2);
            yield return GetName(AutoCompletedFromREFERRAL);
            yield return GetName(NMSConnectorLogin);
            // The second block's names follow from ReceivedCopy, again in declaration order, so
            // Unassigned comes after Exported and Created comes after FaxonDemandReq.
            yield return GetName(ReceivedCopy);
            yield return GetName(Promoted);
            yield return GetName(Delivered);
            yield return GetName(Returned);
            yield return GetName(CompletedFromREVIEW1);
            yield return GetName(Marked);
            yield return GetName(ApprovedInPRELIM);
            yield return GetName(CompletedFromFINAL1);
            yield return GetName(Additional);
            yield return GetName(Resubmitted);
            yield return GetName(Assigned);
            yield return GetName(Invalidated);
            yield return GetName(Appended);
            yield return GetName(Edited);
            yield return GetName(ManagerDelivered);
            yield return GetName(BatchPriorityChg);
            yield return GetName(RePooled);
            yield return GetName(Viewed);
            yield return GetName(Exported);
            yield return GetName(Unassigned);
            yield return GetName(Unappended);
            yield return GetName(ManagerChgDetails);
            yield return GetName(ManagerInvalidate);
            yield return GetName(ManagerReturned);
            yield return GetName(ManagerChgStatus);
            yield return GetName(CompletedFromPRELIM);
            yield return GetName(BatchPoolChg);
            yield return GetName(BatchCheckIn);
            yield return GetName(BatchQALevelChg);
            yield return GetName(BatchInvalidate);
            yield return GetName(CheckInUpdated);
            yield return GetName(MovedtoInvalid);
            yield return GetName(MovedtoREVIEW1);
            yield return GetName(MovedtoPRELIM);
            yield return GetName(MovedtoFINAL1);
            yield return GetName(ManagerCheckedIn);
            yield return GetName(ManagerCheckedOut);
            yield return GetName(MovedtoCompleted);
            yield return GetName(AwaitingAppend);
            yield return GetName(MarkedasExported);
            yield return GetName(UnmarkedasExported);
            yield return GetName(UnsuccessfulEdit);
            yield return GetName(HeaderUpdated);
            yield return GetName(CommentChanged);
            yield return GetName(ChangedUser);
            yield return GetName(Printed);
            yield return GetName(CreatedbyTemplate);
            yield return GetName(CompletedFromPRELIMwithTemplate);
            yield return GetName(CompletedFromREFERRAL);
            yield return GetName(InScribeLogin);
            yield return GetName(FaxCreated);
            yield return GetName(InSyncLogin);
            yield return GetName(InSyncLiteLogin);
            yield return GetName(InScribeLiteLogin);
            yield return GetName(InQuiryLogin);
            yield return GetName(InCommandLogin);
            yield return GetName(FaxCreateFailed);
            yield return GetName(FaxSendSucceeded);
            yield return GetName(FaxSendFailed);
            yield return GetName(MissingTranText);
            yield return GetName(Restored);
            yield return GetName(CompletedFromREVIEW2);
            yield return GetName(CompletedFromFINAL2);
            yield return GetName(FaxonDemandReq);
            yield return GetName(Created);
            yield return GetName(DiscountsSuspended);
            yield return GetName(DiscountsReinstated);
            yield return GetName(ClientRateSuspended);
            yield return GetName(ClientRateUnsuspended);
            yield return GetName(WriteFailure);
            yield return GetName(ResubmittedforCorrection);
            yield return GetName(ExportCheckedOut);
            yield return GetName(ExportInvalidated);
            yield return GetName(Unarchived);
            yield return GetName(PriorVersionRestored);
            yield return GetName(SubmittedtoVREngine);
            yield return GetName(SelectedforQA);
            yield return GetName(MarkedforQA);
            yield return GetName(MarkedasStat);
            yield return GetName(MarkedasNonStat);
            yield return GetName(VRFinalized);
            yield return GetName(RemoveFromDoNotCallList);
            yield return GetName(ExportSenttoCLIENT);
            yield return GetName(ExportSenttoEMR);
            yield return GetName(VRRejectedQualitytooLow);
            yield return GetName(VRBypassingQA);
            yield return GetName(CancelledfromVREngine);
            yield return GetName(VRTranscribed);
            yield return GetName(VRTraining);
            yield return GetName(Saved);
            yield return GetName(FaxonEditReq);
            yield return GetName(DeliveredCorrection);
            yield return GetName(HeaderUpdatedCorrection);
            yield return GetName(ReceiveTranError);
            yield return GetName(Reprocessed);
            yield return GetName(PrintJobCanceled);
            yield return GetName(PrintJobSucceeded);
            yield return GetName(PrintJobQueued);
            yield return GetName(PrintJobSpooled);
            yield return GetName(PrintJobFailed);
            yield return GetName(PrintJobModified);
            yield return GetName(DictationPlayed);
            yield return GetName(CoverLetterViewed);
            yield return GetName(CoverLetterPrinted);
            yield return GetName(PatientLetterViewed);
            yield return GetName(PatientLetterPrinted);
            yield return GetName(QAOverride);
            // AutoCheckedIn, SubmittoASREngineFailed and ASRRejected come near the end because
            // they are declared at the end of the second block.
            yield return GetName(AutoCheckedIn);
            yield return GetName(SubmittoASREngineFailed);
            yield return GetName(ASRRejected);
            // WeakSecuritySettings is yielded last, mirroring its place as the final declaration.
            // A new constant appears in this sequence only if it gets its own yield line here.
            yield return GetName(WeakSecuritySettings);
        }
    }
}

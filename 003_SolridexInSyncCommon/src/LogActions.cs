using System;
using System.Collections.Generic;

namespace Solridex.InSync.Common
{
    /// <summary>
    /// Fixed table of integer event codes, with conversion between a code and its name in both
    /// directions. The codes run from 1 to 158. Nothing is declared for 7 or 137, so GetName throws
    /// for those two values.
    /// </summary>
    public static class LogActions
    {
        /// <summary>
        /// These are const fields, so the compiler copies each value into every assembly that uses
        /// it. If a value changes, every assembly that uses it has to be recompiled, or it will
        /// keep the old number.
        /// </summary>
        public const int Received = 1;
        public const int CheckedOut = 2;
        public const int CheckedIn = 3;

        /// <summary>
        /// Declaration order is not numeric order. GetNames yields names in this declaration order,
        /// so reordering these lines changes the order callers see.
        /// </summary>
        public const int FaxResent = 118;
        public const int FaxCleared = 119;
        public const int RecountLines = 116;
        public const int MobileLoginiPhone = 117;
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
        public const int WorkflowConfigurationMoveREVIEW1 = 131;
        public const int WorkflowConfigurationMoveREVIEW2 = 132;
        public const int WorkflowConfigurationMovePRELIM = 133;
        public const int WorkflowConfigurationMoveREFERRAL = 134;
        public const int WorkflowConfigurationMoveFINAL1 = 135;
        public const int WorkflowConfigurationMoveFINAL2 = 136;
        public const int ServiceAccountLogin = 138;
        public const int MobileLoginAndroid = 139;
        public const int AssociateEdited = 140;
        public const int SubmittoVREngineFailed = 141;
        public const int DictationSaved = 142;
        public const int InTouchAccountLogin = 144;
        public const int InTouchUserLogin = 145;
        public const int TrimmedSilence = 146;
        public const int SubmittedtoASREngine = 147;
        public const int ASRTranscribed = 148;
        public const int ASRFinalized = 149;
        public const int CanceledfromASREngine = 150;
        public const int ASRTraining = 153;
        public const int ManagerRejectedDraft = 154;
        public const int MarkedasTest = 155;
        public const int UnmarkedasTest = 156;
        public const int CanceledfromASRSplit = 157;
        public const int AutoCompletedFromFINAL1 = 102;
        public const int AutoCompletedFromFINAL2 = 103;
        public const int AutoCompletedFromREFERRAL = 101;
        public const int NMSConnectorLogin = 158;

        /// <summary>
        /// GetValue, GetName and GetNames each list every code separately. Adding a code means
        /// adding a constant here, a case in GetValue (upper-cased name), a case in GetName (exact
        /// spelling), and a line in GetNames.
        /// </summary>
        public const int ReceivedCopy = 4;
        public const int Promoted = 5;
        public const int Delivered = 6;
        public const int Returned = 8;
        public const int CompletedFromREVIEW1 = 9;
        public const int Marked = 10;
        public const int ApprovedInPRELIM = 11;
        public const int CompletedFromFINAL1 = 12;
        public const int Additional = 13;
        public const int Resubmitted = 14;
        public const int Assigned = 15;
        public const int Invalidated = 17;
        public const int Appended = 18;
        public const int Edited = 20;
        public const int ManagerDelivered = 21;
        public const int BatchPriorityChg = 27;
        public const int RePooled = 32;
        public const int Viewed = 34;
        public const int Exported = 43;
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
        public const int InScribeLogin = 55;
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
        public const int Created = 47;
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
        public const int AutoCheckedIn = 89;
        public const int SubmittoASREngineFailed = 151;
        public const int ASRRejected = 152;


        /// <summary>
        /// Numerically 143 falls between DictationSaved (142) and InTouchAccountLogin (144). It is
        /// declared last, so it is also yielded last by GetNames.
        /// </summary>
        public const int WeakSecuritySettings = 143;

        /// <summary>
        /// Returns the code for an event name, ignoring case. For example, "faxresent", "FaxResent"
        /// and "FAXRESENT" all return 118. A null name throws NullReferenceException from the
        /// ToUpperInvariant call. An unknown or empty name throws ArgumentOutOfRangeException for
        /// "name".
        /// </summary>
        public static int GetValue(string name)
        {
            // The invariant culture keeps upper-casing the same on every machine, so a name
            // matches the same case whatever the current culture is. Every case label below must
            // therefore be written fully in upper case, or it can never match.
            switch (name.ToUpperInvariant())
            {
                // These first cases return number literals instead of the constants. Each literal
                // has to stay equal to its constant, or GetValue and GetName stop being inverses.
                case "RECEIVED": { return 1; }
                case "CHECKEDOUT": { return 2; }
                case "CHECKEDIN": { return 3; }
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
                case "WORKFLOWCONFIGURATIONMOVEREVIEW1": { return WorkflowConfigurationMoveREVIEW1; }
                case "WORKFLOWCONFIGURATIONMOVEREVIEW2": { return WorkflowConfigurationMoveREVIEW2; }
                case "WORKFLOWCONFIGURATIONMOVEPRELIM": { return WorkflowConfigurationMovePRELIM; }
                case "WORKFLOWCONFIGURATIONMOVEREFERRAL": { return WorkflowConfigurationMoveREFERRAL; }
                case "WORKFLOWCONFIGURATIONMOVEFINAL1": { return WorkflowConfigurationMoveFINAL1; }
                case "WORKFLOWCONFIGURATIONMOVEFINAL2": { return WorkflowConfigurationMoveFINAL2; }
                case "SERVICEACCOUNTLOGIN": { return ServiceAccountLogin; }
                case "MOBILELOGINANDROID": { return MobileLoginAndroid; }
                case "ASSOCIATEEDITED": { return AssociateEdited; }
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
                case "AUTOCOMPLETEDFROMFINAL1": { return AutoCompletedFromFINAL1; }
                case "AUTOCOMPLETEDFROMFINAL2": { return AutoCompletedFromFINAL2; }
                case "AUTOCOMPLETEDFROMREFERRAL": { return AutoCompletedFromREFERRAL; }
                case "NMSCONNECTORLOGIN": { return NMSConnectorLogin; }


                // The cases from 4 to 9 also use literals: ReceivedCopy 4, Promoted 5, Delivered
                // 6, Returned 8 and CompletedFromREVIEW1 9. They carry the same rule as the first
                // three cases.
                case "RECEIVEDCOPY": { return 4; }
                case "PROMOTED": { return 5; }
                case "DELIVERED": { return 6; }
                case "RETURNED": { return 8; }
                case "COMPLETEDFROMREVIEW1": { return 9; }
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
                case "REMOVEFROMDONOTCALLLIST": { return RemoveFromDoNotCallList; }
                case "EXPORTSENTTOCLIENT": { return ExportSenttoCLIENT; }
                case "EXPORTSENTTOEMR": { return ExportSenttoEMR; }
                case "VRREJECTEDQUALITYTOOLOW": { return VRRejectedQualitytooLow; }
                case "VRBYPASSINGQA": { return VRBypassingQA; }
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


                case "WEAKSECURITYSETTINGS": { return WeakSecuritySettings; }
                // An unrecognised name ends up here instead of returning a sentinel code, so
                // callers never get back a value that is outside the table.
                default: throw new ArgumentOutOfRangeException("name");
            }
        }

        /// <summary>
        /// Returns the name of a code, spelled exactly as its constant. GetValue(GetName(v)) gives
        /// v back for every valid v. GetName(GetValue(s)) gives the canonical spelling, which can
        /// differ from s in case, so "received" comes back as "Received".
        /// </summary>
        public static string GetName(int value)
        {
            // These cases are in numeric order, and the numbers that are skipped show where the
            // table has no entry. Values 0, 7, 137, negative numbers and anything above 158 all
            // reach the default case.
            switch (value)
            {
                case 1: { return "Received"; }
                case 2: { return "CheckedOut"; }
                case 3: { return "CheckedIn"; }
                case 4: { return "ReceivedCopy"; }
                case 5: { return "Promoted"; }
                case 6: { return "Delivered"; }
                // There is no case for 7, and no constant or name uses it.
                case 8: { return "Returned"; }
                case 9: { return "CompletedFromREVIEW1"; }
                case 10: { return "Marked"; }
                case 11: { return "ApprovedInPRELIM"; }
                case 12: { return "CompletedFromFINAL1"; }
                case 13: { return "Additional"; }
                case 14: { return "Resubmitted"; }
                case 15: { return "Assigned"; }
                case 16: { return "Unassigned"; }
                case 17: { return "Invalidated"; }
                case 18: { return "Appended"; }
                case 19: { return "Unappended"; }
                case 20: { return "Edited"; }
                case 21: { return "ManagerDelivered"; }
                case 22: { return "ManagerChgDetails"; }
                case 23: { return "ManagerInvalidate"; }
                case 24: { return "ManagerReturned"; }
                case 25: { return "ManagerChgStatus"; }
                case 26: { return "CompletedFromPRELIM"; }
                case 27: { return "BatchPriorityChg"; }
                case 28: { return "BatchPoolChg"; }
                case 29: { return "BatchCheckIn"; }
                case 30: { return "BatchQALevelChg"; }
                case 31: { return "BatchInvalidate"; }
                case 32: { return "RePooled"; }
                case 33: { return "CheckInUpdated"; }
                case 34: { return "Viewed"; }
                case 35: { return "MovedtoInvalid"; }
                case 36: { return "MovedtoREVIEW1"; }
                case 37: { return "MovedtoPRELIM"; }
                case 38: { return "MovedtoFINAL1"; }
                case 39: { return "ManagerCheckedIn"; }
                case 40: { return "ManagerCheckedOut"; }
                case 41: { return "MovedtoCompleted"; }
                case 42: { return "AwaitingAppend"; }
                case 43: { return "Exported"; }
                case 44: { return "MarkedasExported"; }
                case 45: { return "UnmarkedasExported"; }
                case 46: { return "UnsuccessfulEdit"; }
                case 47: { return "Created"; }
                case 48: { return "HeaderUpdated"; }
                case 49: { return "CommentChanged"; }
                case 50: { return "ChangedUser"; }
                case 51: { return "Printed"; }
                case 52: { return "CreatedbyTemplate"; }
                case 53: { return "CompletedFromPRELIMwithTemplate"; }
                case 54: { return "CompletedFromREFERRAL"; }
                case 55: { return "InScribeLogin"; }
                case 56: { return "FaxCreated"; }
                case 57: { return "InSyncLogin"; }
                case 58: { return "InSyncLiteLogin"; }
                case 59: { return "InScribeLiteLogin"; }
                case 60: { return "InQuiryLogin"; }
                case 61: { return "InCommandLogin"; }
                case 62: { return "FaxCreateFailed"; }
                case 63: { return "FaxSendSucceeded"; }
                case 64: { return "FaxSendFailed"; }
                case 65: { return "MissingTranText"; }
                case 66: { return "Restored"; }
                case 67: { return "CompletedFromREVIEW2"; }
                case 68: { return "CompletedFromFINAL2"; }
                case 69: { return "FaxonDemandReq"; }
                case 70: { return "DiscountsSuspended"; }
                case 71: { return "DiscountsReinstated"; }
                case 72: { return "ClientRateSuspended"; }
                case 73: { return "ClientRateUnsuspended"; }
                case 74: { return "WriteFailure"; }
                case 75: { return "ResubmittedforCorrection"; }
                case 76: { return "ExportCheckedOut"; }
                case 77: { return "ExportInvalidated"; }
                case 78: { return "Unarchived"; }
                case 79: { return "PriorVersionRestored"; }
                case 80: { return "SubmittedtoVREngine"; }
                case 81: { return "SelectedforQA"; }
                case 82: { return "MarkedforQA"; }
                case 83: { return "MarkedasStat"; }
                case 84: { return "MarkedasNonStat"; }
                case 85: { return "VRFinalized"; }
                case 86: { return "RemoveFromDoNotCallList"; }
                case 87: { return "ExportSenttoCLIENT"; }
                case 88: { return "ExportSenttoEMR"; }
                case 89: { return "AutoCheckedIn"; }
                case 90: { return "VRRejectedQualitytooLow"; }
                case 91: { return "VRBypassingQA"; }
                case 92: { return "CancelledfromVREngine"; }
                case 93: { return "VRTranscribed"; }
                case 94: { return "VRTraining"; }
                case 95: { return "Saved"; }
                case 96: { return "FaxonEditReq"; }
                case 97: { return "DeliveredCorrection"; }
                case 98: { return "HeaderUpdatedCorrection"; }
                case 99: { return "ReceiveTranError"; }
                case 100: { return "Reprocessed"; }
                case 101: { return "AutoCompletedFromREFERRAL"; }
                case 102: { return "AutoCompletedFromFINAL1"; }
                case 103: { return "AutoCompletedFromFINAL2"; }
                case 104: { return "PrintJobCanceled"; }
                case 105: { return "PrintJobSucceeded"; }
                case 106: { return "PrintJobQueued"; }
                case 107: { return "PrintJobSpooled"; }
                case 108: { return "PrintJobFailed"; }
                case 109: { return "PrintJobModified"; }
                case 110: { return "DictationPlayed"; }
                case 111: { return "CoverLetterViewed"; }
                case 112: { return "CoverLetterPrinted"; }
                case 113: { return "PatientLetterViewed"; }
                case 114: { return "PatientLetterPrinted"; }
                case 115: { return "QAOverride"; }
                case 116: { return "RecountLines"; }
                case 117: { return "MobileLoginiPhone"; }
                case 118: { return "FaxResent"; }
                case 119: { return "FaxCleared"; }
                case 120: { return "ExportTriggered"; }
                case 121: { return "ExportRendered"; }
                case 122: { return "ExportRenderingError"; }
                case 123: { return "ExportRetrieved"; }
                case 124: { return "ExportDelivered"; }
                case 125: { return "ExportDeliveryError"; }
                case 126: { return "ExportDownloaded"; }
                case 127: { return "ShadowLinkDeliveryMethodOK"; }
                case 128: { return "ShadowLinkDeliveryMethodError"; }
                case 129: { return "ManualExport"; }
                case 130: { return "ExportRuleCheckError"; }
                case 131: { return "WorkflowConfigurationMoveREVIEW1"; }
                case 132: { return "WorkflowConfigurationMoveREVIEW2"; }
                case 133: { return "WorkflowConfigurationMovePRELIM"; }
                case 134: { return "WorkflowConfigurationMoveREFERRAL"; }
                case 135: { return "WorkflowConfigurationMoveFINAL1"; }
                case 136: { return "WorkflowConfigurationMoveFINAL2"; }
                // There is no case for 137, and no constant or name uses it.
                case 138: { return "ServiceAccountLogin"; }
                case 139: { return "MobileLoginAndroid"; }
                case 140: { return "AssociateEdited"; }
                case 141: { return "SubmittoVREngineFailed"; }
                case 142: { return "DictationSaved"; }
                case 143: { return "WeakSecuritySettings"; }
                case 144: { return "InTouchAccountLogin"; }
                case 145: { return "InTouchUserLogin"; }
                case 146: { return "TrimmedSilence"; }
                case 147: { return "SubmittedtoASREngine"; }
                case 148: { return "ASRTranscribed"; }
                case 149: { return "ASRFinalized"; }
                case 150: { return "CanceledfromASREngine"; }
                case 151: { return "SubmittoASREngineFailed"; }
                case 152: { return "ASRRejected"; }
                case 153: { return "ASRTraining"; }
                case 154: { return "ManagerRejectedDraft"; }
                case 155: { return "MarkedasTest"; }
                case 156: { return "UnmarkedasTest"; }
                case 157: { return "CanceledfromASRSplit"; }
                case 158: { return "NMSConnectorLogin"; }
                // The exception names the "value" parameter. The values 7 and 137 end up here
                // along with any other number that is not in the table.
                default: throw new ArgumentOutOfRangeException("value");
            }
        }

        /// <summary>
        /// Lazy iterator: no name is produced until the caller enumerates. Each name comes from
        /// GetName, so a constant listed here without a matching GetName case throws
        /// ArgumentOutOfRangeException part-way through enumeration, not when the method is called.
        /// Enumerating again recomputes the sequence from the start.
        /// </summary>
        public static IEnumerable<string> GetNames()
        {
            // The first three codes are passed as literals, not constants. They give "Received",
            // "CheckedOut" and "CheckedIn" only while 1, 2 and 3 match those constants.
            yield return GetName(1);
            yield return GetName(2);
            yield return GetName(3);
            // The order follows the constant declarations above, not the numbers. FaxResent (118)
            // comes before RecountLines (116), and codes 101 to 103 come after 157.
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
            // This is the second block of declarations, starting at 4. Its numbers are also out of
            // order: Exported (43) comes before Unassigned (16).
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
            yield return GetName(AutoCheckedIn);
            yield return GetName(SubmittoASREngineFailed);
            yield return GetName(ASRRejected);
            yield return GetName(WeakSecuritySettings);
        }
    }
}

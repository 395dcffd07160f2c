/*
 * Holds one dictation's record: identifying URIs, dates, patient and order fields, audio file
 * location and status. It has helpers that copy one record into another and that check whether
 * enough fields are filled for upload or archive. Clone copies field by field, sharing strings and
 * URIs but cloning each order, so the copy's order list can be changed on its own. XML
 * serialization through IXmlSerializable fails, because both read and write throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Solridex.InSync.Common;
namespace Solridex.InSync
{
    public class InSyncDictationInfo : ICacheable, IXmlSerializable
    {
        public InSyncDictationInfo() { }

        #region Properties

        public string AccountNumber { get; set; }

        public Uri Appointment { get; set; }

        public DateTimeOffset? AppointmentDate { get; set; }

        public string AudioFilePath { get; set; }

        public Uri Client { get; set; }

        public DateTimeOffset? DateDictated { get; set; }

        public TimeSpan? DictationLength { get; set; }

        public Uri DictationSource { get; set; }

        public Uri DocumentType { get; set; }

        public int? Id { get; set; }

        /// <summary>
        /// Starts as an empty list so Clone's Select has something to enumerate; if a caller sets
        /// it to null, cloning from this object throws ArgumentNullException.
        /// </summary>
        public List<InSyncOrderInfo> Orders { get; set; } = new List<InSyncOrderInfo>();

        public string InTouchFileRateId { get; set; }

        public bool? IsStat { get; set; }

        public Uri Location { get; set; }

        public string ReceiptCode { get; set; }

        public string SourceMachineName { get; set; }

        public Uri User { get; set; }
        public string FilePath { get; set; }
        public Uri PatientID { get; set; }
        public bool? Deleted { get; set; }
        public bool? IsPrimary { get; set; }
        public string DictationStatus { get; set; }
        public DateTimeOffset? DateSent { get; set; }
        public DateTimeOffset? DateStatusUpdated { get; set; }
        public Uri TranscriptionUri { get; set; }
        public Uri DictationUri { get; set; }
        public Uri DictationFileUri { get; set; }
        public int? TranscriptionID { get; set; }
        public string DeviceIdentifier { get; set; }
        public string ContentType { get; set; }
        public bool? IsInternalRecording { get; set; }
        public string OrderNumber { get; set; }
        public string UserField1 { get; set; }
        public string UserField2 { get; set; }
        public string UserField3 { get; set; }
        public string UserField4 { get; set; }
        public string UserField5 { get; set; }
        public string PatientCode { get; set; } 
        public string PatientFullName { get; set; }
        public string TrackDictation { get; set; }
        #endregion

        /// <summary>
        /// Sits outside the property region but is still copied by Clone.
        /// </summary>
        public bool IsRecordingComplete { get; set; }



        /// <summary>
        /// Both XML directions throw InvalidOperationException, so any XmlSerializer run over this
        /// type fails at that point.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            throw new InvalidOperationException("Migrated to XSSpec");
        }

        public void ReadXml(XmlReader reader)
        {
            throw new InvalidOperationException("Migrated to XSSpec");
        }

        /// <summary>
        /// Null is the usual return for IXmlSerializable.GetSchema.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Copies from the argument into this instance, the reverse of returning a new clone. The
        /// cast throws InvalidCastException when the argument is another ICacheable type. Reference
        /// values such as Uri and strings are shared, while nullable structs are copied by value.
        /// </summary>
        public void Clone(ICacheable cloneObject)
        {
            var obj = (InSyncDictationInfo)cloneObject;
            this.Id = obj.Id;
            this.Appointment = obj.Appointment;
            this.AudioFilePath = obj.AudioFilePath;
            this.AppointmentDate = obj.AppointmentDate;
            this.Client = obj.Client;
            this.ContentType = obj.ContentType;
            this.DateDictated = obj.DateDictated;
            this.DateSent = obj.DateSent;
            this.DateStatusUpdated = obj.DateStatusUpdated;
            this.Deleted = obj.Deleted;
            this.DeviceIdentifier = obj.DeviceIdentifier;
            this.DictationFileUri = obj.DictationFileUri;
            this.DictationLength = obj.DictationLength;
            this.DictationSource = obj.DictationSource;
            this.DictationStatus = obj.DictationStatus;
            this.DictationUri = obj.DictationUri;
            this.DocumentType = obj.DocumentType;
            this.FilePath = obj.FilePath;
            this.InTouchFileRateId = obj.InTouchFileRateId;
            this.IsInternalRecording = obj.IsInternalRecording;
            this.IsPrimary = obj.IsPrimary;
            this.IsStat = obj.IsStat;
            this.Location = obj.Location;
            this.PatientID = obj.PatientID;
            this.ReceiptCode = obj.ReceiptCode;
            this.SourceMachineName = obj.SourceMachineName;
            this.TranscriptionID = obj.TranscriptionID;
            this.TranscriptionUri = obj.TranscriptionUri;
            this.AccountNumber = obj.AccountNumber;
            this.OrderNumber = obj.OrderNumber;
            this.UserField1 = obj.UserField1;
            this.UserField2 = obj.UserField2;
            this.UserField3 = obj.UserField3;
            this.UserField4 = obj.UserField4;
            this.UserField5 = obj.UserField5;
            this.User = obj.User;
            // Builds a new list of cloned orders, so adding, removing or editing orders on either
            // record leaves the other's orders unchanged.
            this.Orders = new List<InSyncOrderInfo>(obj.Orders.Select(i => i.Clone()));
            this.AccountNumber = obj.AccountNumber;
            this.PatientCode = obj.PatientCode;
            this.PatientFullName = obj.PatientFullName;
            this.TrackDictation = obj.TrackDictation;
            this.IsRecordingComplete = obj.IsRecordingComplete;
        }

        /// <summary>
        /// All five of FilePath, DeviceIdentifier, ContentType, Client and DateDictated must be
        /// set. Only null counts as missing, so an empty FilePath or ContentType still passes.
        /// </summary>
        public bool IsUploadValid()
        {
            if (this.FilePath != null &&
                this.DeviceIdentifier != null &&
                this.ContentType != null &&
                this.Client != null &&
                this.DateDictated != null)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Archive validity implies upload validity and adds TranscriptionUri, DateSent and
        /// ReceiptCode, again checked only for null.
        /// </summary>
        public bool IsArchiveValid()
        {
            if (this.IsUploadValid() &&
                this.TranscriptionUri != null &&
                this.DateSent != null &&
                this.ReceiptCode != null)
            {
                return true;
            }

            return false;
        }
    }
}

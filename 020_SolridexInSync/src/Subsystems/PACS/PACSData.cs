/*
 * Holds the dictation values of one PACS message, which PACSDataSerializer fills from XML and
 * reads back field by field.
 */
using System;

namespace Solridex.InSync.Subsystems.PACS
{
    /// <summary>
    /// The dictation values a PACS message can carry, one per PACSMessageField.
    /// </summary>
    public class PACSData
    {
        public string ClientCode { get; set; }
        public string UserName { get; set; }
        public string DocumentTypeCode { get; set; }
        /// <summary>
        /// Nullable, so an empty LocationID element gives null rather than 0.
        /// </summary>
        public int? LocationID { get; set; }
        public DateTimeOffset? AppointmentDate { get; set; }
        public DateTimeOffset? DateDictated { get; set; }
        /// <summary>
        /// Not nullable, so a message without a Stat element reads as false.
        /// </summary>
        public bool IsStat { get; set; }
        public string PatientID { get; set; }
        public string OrderNumber { get; set; }
        public string UserField1 { get; set; }
        public string UserField2 { get; set; }
        public string UserField3 { get; set; }
        public string UserField4 { get; set; }
        public string UserField5 { get; set; }
        public string AccountNumber { get; set; }
        public string OrderOrderNumber { get; set; }
    }
}

/*
 * Describes an appointment and has no behaviour of its own. The first group of properties can be
 * set by any caller. The second group has internal setters, so only code in the same assembly can
 * fill the account, admission, physician, location and type details; outside callers can only read
 * them.
 */
using System;
using System.Linq;

using Solridex.ShadowSync.Model;


namespace Solridex.InSync
{
    /// <summary>
    /// The Obsolete attribute makes the compiler warn at each use of this type.
    /// </summary>
    [Obsolete("Should instead use the PatientVisit model from ShadowSync")]
    public class LegacyAppointment
    {
        #region Properties

        public UserFieldsConstruct Data { get; set; }
        public DateTimeOffset? Date { get; set; }
        public string Description { get; set; }
        public bool? HasDictation { get; set; }
        public Solridex.ShadowSync.Model.Location Location { get; set; }
        public Patient Patient { get; set; }
        public Resource Resource { get; set; }

        #endregion



        #region Internal Properties

        /// <summary>
        /// Outside this assembly these read as null until assembly code assigns them.
        /// </summary>
        public string AccountNumber { get; internal set; }
        public DateTimeOffset? AdmitDate { get; internal set; }
        public string AdmittingPhysician { get; internal set; }
        public string AppointmentClientCode { get; internal set; }
        public string AppointmentStatusID { get; internal set; }
        public string AttendingPhysician { get; internal set; }
        public string Bed { get; internal set; }
        public string ConsultingPhysician { get; internal set; }
        public int? DictationCount { get; internal set; }
        public DateTimeOffset? DischargeDate { get; internal set; }
        public string Facility { get; internal set; }
        public string Floor { get; internal set; }
        public string PatientClass { get; internal set; }
        public string PatientLocation { get; internal set; }
        public string PatientType { get; internal set; }
        public string PrimaryCarePhysician { get; internal set; }
        public string ReferringPhysician { get; internal set; }
        public string Room { get; internal set; }
        public Uri Type { get; internal set; }

        #endregion

    }
}

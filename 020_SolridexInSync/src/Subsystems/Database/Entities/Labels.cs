/*
 * Holds one optional string for each named field, such as patient, order, appointment, encounter
 * and bed values, plus five numbered generic user fields, all keyed by a URI. Date-named entries
 * such as AdmitDate, Birthdate and DischargeDate are plain strings, not DateTime values, so
 * nothing here parses or validates them. Any property may be null.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Solridex.InSync.Subsystems.Database.Entities
{
	public class Labels : IEntity
	{
		public Uri Id { get; set; }
		public string AccountNumber { get; set; }
		public string AdmitDate { get; set; }
		public string Appointment { get; set; }
		public string AppointmentDate { get; set; }
		public string Appointments { get; set; }
		public string Bed { get; set; }
		public string Birthdate { get; set; }
		public string Dictator { get; set; }
		public string DischargeDate { get; set; }
		public string Encounter { get; set; }
		public string Floor { get; set; }
		public string Gender { get; set; }
		public string Order { get; set; }
		public string OrderDescription { get; set; }
		public string OrderNumber { get; set; }
		public string Orders { get; set; }
		public string OrdersOrderNumber { get; set; }
		public string Patient { get; set; }
		public string PatientClass { get; set; }
		public string PatientId { get; set; }
		public string PatientLetter { get; set; }
		public string PatientName { get; set; }
		public string Patients { get; set; }
		public string PatientType { get; set; }
		public string UserField1 { get; set; }
		public string UserField2 { get; set; }
		public string UserField3 { get; set; }
		public string UserField4 { get; set; }
		public string UserField5 { get; set; }
	}
}

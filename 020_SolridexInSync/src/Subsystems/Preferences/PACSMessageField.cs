using System;

namespace Solridex.InSync.Subsystems.Preferences
{
    /// <summary>
    /// Each member's value matches the two-digit index in its comment, from ClientCode at 0 to
    /// OrderOrderNumber at 15. Reordering members breaks that match.
    /// </summary>
    public enum PACSMessageField
    {
        ClientCode, // 00 - PACS Client Code
        UserName, // 01 - Transcriptionist
        DocumentTypeCode, // 02 - Document Type Code
        LocationID, // 03 - Location ID
        AppointmentDate, // 04 - Appointment Date
        DateDictated, // 05 - Date Dictated
        Stat, // 06 - STAT value(T/F or Y/N) 
        PatientID, // 07 - Patient ID
        OrderNumber, // 08 - Order Number
        UserField1, // 09 - User field 1
        UserField2, // 10 - User field 2
        UserField3, // 11 - User field 3
        UserField4, // 12 - User field 4
        UserField5, // 13 - User field 5
        AccountNumber, // 14 - Account Number
        OrderOrderNumber,  // 15 - Order Order Number
    }
}

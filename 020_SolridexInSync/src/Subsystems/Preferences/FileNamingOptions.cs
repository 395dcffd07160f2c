/*
 * Lists the values a file name can be built from. Members are numbered implicitly from 0, so
 * inserting one shifts every later value.
 */
namespace Solridex.InSync.Subsystems.Preferences
{
    public enum FileNamingOptions
    {
        PatientID,
        PatientName,
        PatientLastName,
        PatientFirstName,
        Gender,
        Birthdate,
        AppointmentDate,
        DateDictated,
        AuthorName,
        DocumentType,
        Location,
        OrderNumber,
        UserField1,
        UserField2,
        UserField3,
        UserField4,
        UserField5,
        Text
    };
}

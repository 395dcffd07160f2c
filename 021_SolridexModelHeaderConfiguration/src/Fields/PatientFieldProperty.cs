namespace Solridex.Model.HeaderConfiguration.Fields
{
    /// <summary>
    /// The patient's fields. Members with the value of an earlier member are other names of that
    /// property; the first name is the one written.
    /// </summary>
    public enum PatientFieldProperty
    {
        Id,
        PatientID = Id,
        Code = Id,
        FullName,
        Fullname = FullName,
        DisplayName = FullName,
        Name = FullName,
        FirstName,
        LastName,
        Gender,
        Birthdate,
        AppointmentDate,
        Time,
    }
}

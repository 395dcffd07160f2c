namespace Solridex.Model.HeaderConfiguration.Fields
{
    /// <summary>
    /// The dictation's own fields. Members with the value of an earlier member are other names of
    /// that property; the first name is the one written.
    /// </summary>
    public enum HeaderFieldProperty
    {
        Author,
        Dictator = Author,
        Clinician = Author,
        DateDictated,
        Date = DateDictated,
        DocumentType,
        Location,
        DictationLocation = Location,
        PatientLetter,
        PatientSex = PatientLetter,
    }
}

namespace Solridex.Model.HeaderConfiguration
{
    /// <summary>
    /// How a field's value is shown and entered. Members with the value of an earlier member are
    /// other names of that type; the first name is the one written.
    /// </summary>
    public enum FieldDataType
    {
        Text,
        String = Text,
        Name = Text,
        Date,
        Time,
        Momental,
        DateTime = Momental,
    }
}

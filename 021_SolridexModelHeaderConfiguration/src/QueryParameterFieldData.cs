namespace Solridex.Model.HeaderConfiguration
{
    /// <summary>
    /// A value a search looks for in a field.
    /// </summary>
    public class QueryParameterFieldData : FieldData
    {
    }
}

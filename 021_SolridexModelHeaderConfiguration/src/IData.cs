namespace Solridex.Model.HeaderConfiguration
{
    /// <summary>
    /// A field's value, of one of the data kinds (TextData, DateData, MomentData, TimeData,
    /// NameData, IntegerData, UriData).
    /// </summary>
    public interface IData
    {
        TResult ApplyVisitor<TResult>(IDataVisitor<TResult> visitor);
    }
}

namespace Solridex.Model.HeaderConfiguration
{
    /// <summary>
    /// One Visit per data kind; IData.ApplyVisitor calls the one of its kind.
    /// </summary>
    public interface IDataVisitor<TResult>
    {
        TResult Visit(TextData textData);

        TResult Visit(DateData dateData);

        TResult Visit(MomentData momentData);

        TResult Visit(TimeData timeData);

        TResult Visit(NameData nameData);

        TResult Visit(IntegerData integerData);

        TResult Visit(UriData uriData);
    }
}

namespace Solridex.Core
{
    /// <summary>
    /// The tokens an IJsonReader reports. Integers and floating-point numbers are both Number;
    /// comments and other tokens are never reported.
    /// </summary>
    public enum JsonToken
    {
        None,
        StartObject,
        PropertyName,
        EndObject,
        StartArray,
        EndArray,
        String,
        Number,
        Boolean,
        Null,
    }
}

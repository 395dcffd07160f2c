/*
 * Unwraps each data kind to its stored value as an object, so callers can handle data without
 * knowing its concrete type.
 */
using Solridex.Model.HeaderConfiguration;

namespace Solridex.InSync.HeaderConfigurations
{
    public class RawDataVisitor : IDataVisitor<object>
    {
        public object Visit(DateData dateData)
        {
            return dateData.Data;
        }

        public object Visit(MomentData momentData)
        {
            return momentData.Data;
        }

        public object Visit(NameData nameData)
        {
            // NameData is returned as the whole object rather than as an inner value.
            return nameData;
        }

        public object Visit(UriData uriData)
        {
            return uriData.Data;
        }

        public object Visit(TimeData timeData)
        {
            return timeData.Data;
        }

        public object Visit(IntegerData integerData)
        {
            return integerData.Data;
        }

        public object Visit(TextData textData)
        {
            return textData.Data;
        }
    }
}

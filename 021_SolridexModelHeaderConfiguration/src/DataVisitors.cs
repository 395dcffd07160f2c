using System;

namespace Solridex.Model.HeaderConfiguration
{
    /// <summary>
    /// Visitors that read a value of one type out of whichever data kind carries it; a kind that
    /// carries no such value gives null.
    /// </summary>
    public static class DataVisitors
    {
        /// <summary>
        /// A date from DateData (with the local offset unless its DateTime says UTC) or MomentData.
        /// </summary>
        public class DateDataVisitor : IDataVisitor<DateTimeOffset?>
        {
            public static readonly DateDataVisitor Instance = new DateDataVisitor();

            public DateTimeOffset? Visit(TextData textData) => null;

            public DateTimeOffset? Visit(DateData dateData) => dateData.Data.HasValue ? new DateTimeOffset(dateData.Data.Value) : (DateTimeOffset?)null;

            public DateTimeOffset? Visit(MomentData momentData) => momentData.Data;

            public DateTimeOffset? Visit(TimeData timeData) => null;

            public DateTimeOffset? Visit(NameData nameData) => null;

            public DateTimeOffset? Visit(IntegerData integerData) => null;

            public DateTimeOffset? Visit(UriData uriData) => null;
        }

        /// <summary>
        /// A number from IntegerData.
        /// </summary>
        public class IntegerDataVisitor : IDataVisitor<int?>
        {
            public static readonly IntegerDataVisitor Instance = new IntegerDataVisitor();

            public int? Visit(TextData textData) => null;

            public int? Visit(DateData dateData) => null;

            public int? Visit(MomentData momentData) => null;

            public int? Visit(TimeData timeData) => null;

            public int? Visit(NameData nameData) => null;

            public int? Visit(IntegerData integerData) => integerData.Data;

            public int? Visit(UriData uriData) => null;
        }
    }
}

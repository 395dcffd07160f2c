/*
 * Tests the value logic behind the WPF converters through ConverterValues with a fixed en-US
 * culture, so the expected formats do not depend on the machine's settings.
 */
using System;
using System.Globalization;
using Solridex.InSync.Wpf.ValueConverters;
using Xunit;

namespace Solridex.Support.Tests
{
    // The converters implement WPF interfaces that Mono does not have, so the tests go through the
    // values the converters hand on.
    public class ValueConverterTests
    {
        private static readonly CultureInfo culture = CultureInfo.GetCultureInfo("en-US");

        /// <summary>
        /// Rows: for an object target the first non-null value is kept as is; for a string target 5
        /// becomes the text 5; all nulls give null.
        /// </summary>
        [Theory]
        [InlineData(new object[] { null, "a", "b" }, typeof(object), "a")]
        [InlineData(new object[] { null, 5 }, typeof(string), "5")]
        [InlineData(new object[] { null, null }, typeof(string), null)]
        public void NotNullMultiValueShowsTheFirstValueThere(object[] values, Type targetType, object expected)
        {
            Assert.Equal(expected, ConverterValues.FirstNotNull(values, targetType, culture));
        }

        [Fact]
        public void DatesAreShownAsTextAndOtherValuesPassThrough()
        {
            var pointInTime = new DateTimeOffset(2021, 3, 4, 15, 30, 0, TimeSpan.Zero);

            // ToDateText keeps only the date; in en-US the short date has no leading zeros.
            Assert.Equal("3/4/2021", ConverterValues.ToDateText(new DateTime(2021, 3, 4, 15, 30, 0), culture));
            // The expected text is built from the local time, so ToDateTimeText must convert the
            // offset value to local time before formatting; building it the same way keeps the
            // test independent of the machine's time zone.
            Assert.Equal(pointInTime.ToLocalTime().DateTime.ToString("M/d/yyyy h:mm tt", culture), ConverterValues.ToDateTimeText(pointInTime, culture));
            // A value that is not a date passes through unchanged, and null gives null.
            Assert.Equal("text", ConverterValues.ToDateText("text", culture));
            Assert.Null(ConverterValues.ToDateTimeText(null, culture));
        }
    }
}

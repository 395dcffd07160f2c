/*
 * Converts between text and nullable DateTimeOffset and TimeSpan values for XML elements.
 * Date-times use an RFC 3339–style form, and durations use an "hours:minutes" form. The explicit
 * interface methods read element content and pass it to the public static Parse methods. When
 * writing, they format a value with the static GetString overloads and write it before closing the
 * element. Parsing encodes the text to ASCII bytes and walks it with one shared index through the
 * nested ByteScanner helpers, each of which moves that index past what it consumed. Empty input
 * parses to null, and most malformed pieces raise InvalidOperationException.
 */
using System;
using System.Globalization;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Solridex.Core;

namespace Solridex.ShadowSync.Model.Serializers
{
    public class LegacyRFC3339Serializer : IXmlSerializer<DateTimeOffset?>, IXmlSerializer<TimeSpan?>
    {
        /// <summary>
        /// The element is read before the try block, so reader errors throw directly. Parse errors
        /// are instead delivered as a faulted task rather than thrown to the caller.
        /// </summary>
        Task<DateTimeOffset?> IXmlSerializer<DateTimeOffset?>.DeserializeAsync(XmlReader xmlReader)
        {
            var dateString = xmlReader.ReadElementContentAsString();

            var taskSource = new TaskCompletionSource<DateTimeOffset?>();

            try
            {
                taskSource.SetResult(ParseDateTimeOffset(dateString));
            }
            catch (Exception e)
            {
                taskSource.SetException(e);
            }

            return taskSource.Task;
        }

        /// <summary>
        /// Accepts a full date, optionally followed by 'T', hours and minutes, optional seconds and
        /// fraction, and an optional 'Z' or signed offset. Each component is read as a bare digit
        /// run, so its width is not fixed. Out-of-range values surface from the DateTimeOffset
        /// constructor.
        /// </summary>
        public static DateTimeOffset? ParseDateTimeOffset(string dateString)
        {
            if (string.IsNullOrEmpty(dateString))
            {
                return null;
            }

            // Under the ASCII encoding, non-ASCII characters become '?', which the scanners reject
            // as non-digits.
            var bytes = Encoding.ASCII.GetBytes(dateString);
            var length = bytes.Length;
            var indx = 0;

            var year = ByteScanner.ScanInt32(bytes, ref indx, length);

            // TryScanByte does no bounds check, so the end-of-input test has to come first to
            // avoid an IndexOutOfRangeException.
            if (indx == length || ByteScanner.TryScanByte(bytes, ByteScanner.BYTE_DASH, ref indx) == false)
            {
                throw new InvalidOperationException($"Invalid RFC 3339 Date: missing year-month separator: {dateString}");
            }

            var month = ByteScanner.ScanInt32(bytes, ref indx, length);

            if (indx == length || ByteScanner.TryScanByte(bytes, ByteScanner.BYTE_DASH, ref indx) == false)
            {
                throw new InvalidOperationException($"Invalid RFC 3339 Date: missing month-day separator: {dateString}");
            }

            var day = ByteScanner.ScanInt32(bytes, ref indx, length);



            // A date with nothing after it is taken as midnight with a zero offset.
            if (indx == length)
            {
                return new DateTimeOffset(year, month, day, default(int), default(int), default(int), default(int), TimeSpan.Zero);
            }

            // No length check is needed here because the date-only case has already returned.
            if (ByteScanner.TryScanByte(bytes, ByteScanner.BYTE_T, ref indx) == false)
            {
                throw new InvalidOperationException($"Invalid RFC 3339 Date: missing date-time separator: {dateString}");
            }



            var hour = ByteScanner.ScanInt32(bytes, ref indx, length);

            if (indx == length || ByteScanner.TryScanByte(bytes, ByteScanner.BYTE_COLON, ref indx) == false)
            {
                throw new InvalidOperationException($"Invalid RFC 3339 Date: missing hours-minutes separator: {dateString}");
            }

            var minute = ByteScanner.ScanInt32(bytes, ref indx, length);



            int second;
            int milliseconds;

            // Seconds are optional. If the text ends or the next byte is not a colon, seconds and
            // milliseconds stay zero and the index stays on that byte for the zone step.
            if (indx != length && ByteScanner.TryScanByte(bytes, ByteScanner.BYTE_COLON, ref indx))
            {
                second = ByteScanner.ScanInt32(bytes, ref indx, length);

                if (indx != length && ByteScanner.TryScanByte(bytes, ByteScanner.BYTE_DOT, ref indx))
                {
                    // A dot must be followed by at least one digit; without this check the
                    // fraction scanner would read past the end.
                    if (indx == length)
                    {
                        throw new InvalidOperationException($"Invalid RFC 3339 Date: missing partial seconds: {dateString}");
                    }

                    var partialSeconds = ByteScanner.ScanAsFractionalNumberPart(bytes, ref indx, length);
                    // The fraction is scaled to milliseconds and truncated, so ".5" gives 0.5 and
                    // 500 ms, and ".1239" gives 123 ms with the last digit dropped.
                    milliseconds = (int)Math.Truncate(partialSeconds * 1000m);
                }
                else
                {
                    milliseconds = default(int);
                }
            }
            else
            {
                second = default(int);
                milliseconds = default(int);
            }

            // A time with no zone suffix takes the machine's current local offset, not zero.
            if (indx == length)
            {
                return new DateTimeOffset(year, month, day, hour, minute, second, milliseconds, DateTimeOffset.Now.Offset);
            }



            var offsetHours = default(int);
            var offsetMinutes = default(int);
            var negativeOffset = default(bool);

            // The index is known to be inside the array here, since the end-of-input case has just
            // returned.
            var identifier = ByteScanner.ScanByte(bytes, ref indx);

            switch (identifier)
            {
                case ByteScanner.BYTE_DASH:
                case ByteScanner.BYTE_PLUS:
                    {
                        negativeOffset = identifier == ByteScanner.BYTE_DASH;

                        // ScanInt32 reads every following digit, so a colon-less offset such as
                        // "+0530" arrives here as the single number 530.
                        offsetHours = ByteScanner.ScanInt32(bytes, ref indx, length);

                        if (indx == length)
                        {
                            // we need to check whether the current value could be an
                            // hours-without-minutes or hours-with-minutes-without-separator offset
                            var offsetString = offsetHours.ToString();

                            // The digit count of the parsed number decides the split. One or two
                            // digits are hours only, so "+05" gives 5 h. Three or four digits take
                            // the last two as minutes, so 530 gives 5 h 30 min and 1000 gives 10 h
                            // 0 min.
                            switch (offsetString.Length)
                            {
                                case 1:
                                case 2:
                                    {
                                        offsetMinutes = 0;
                                        break;
                                    }

                                case 3:
                                case 4:
                                    {
                                        var hoursTakenCount = offsetString.Length - 2;

                                        var hours = offsetString.Substring(0, hoursTakenCount);
                                        var minutes = offsetString.Substring(hoursTakenCount, 2);

                                        if (int.TryParse(hours, out offsetHours) == false)
                                        {
                                            throw new InvalidOperationException($"Invalid RFC 3339 Date: unexpected format ({offsetString}) for combined hours-minutes offset: {dateString}");
                                        }

                                        if (int.TryParse(minutes, out offsetMinutes) == false)
                                        {
                                            throw new InvalidOperationException($"Invalid RFC 3339 Date: unexpected format ({offsetString}) for combined hours-minutes offset: {dateString}");
                                        }

                                        break;
                                    }

                                default:
                                    {
                                        throw new InvalidOperationException($"Invalid RFC 3339 Date: unexpected format ({offsetString}) for combined hours-minutes offset: {dateString}");
                                    }
                            }
                        }
                        else if (ByteScanner.TryScanByte(bytes, ByteScanner.BYTE_COLON, ref indx))
                        {
                            // we've confirmed that the hours-minutes separator exists

                            if (indx == length)
                            {
                                throw new InvalidOperationException($"Invalid RFC 3339 Date: missing offset minutes: {dateString}");
                            }

                            offsetMinutes = ByteScanner.ScanInt32(bytes, ref indx, length);
                        }
                        else
                        {
                            // The byte after the offset hours was neither the end nor a colon;
                            // that byte is quoted in the message.
                            throw new InvalidOperationException($"Invalid RFC 3339 Date: invalid hours-minutes offset separator({Encoding.ASCII.GetString(bytes, indx, 1)}): {dateString}");
                        }

                        // Both offset forms must consume the rest of the text.
                        if (indx != length)
                        {
                            throw new InvalidOperationException($"Invalid RFC 3339 Date: unexpected characters after offset: {dateString}");
                        }

                        break;
                    }

                // 'Z' marks a zero offset and must be the last character.
                case ByteScanner.BYTE_Z:
                    {
                        if (indx != length)
                        {
                            throw new InvalidOperationException($"Invalid RFC 3339 Date: unexpected characters after Z terminator: {dateString}");
                        }

                        return new DateTimeOffset(year, month, day, hour, minute, second, milliseconds, TimeSpan.Zero);
                    }

                default:
                    {
                        throw new InvalidOperationException($"Invalid RFC 3339 Date: invalid offset separator: {dateString}");
                    }
            }

            // Both parts are built positive and the sign is applied afterwards, so "-05:30"
            // becomes minus five and a half hours rather than minus five plus thirty minutes.
            var offset = new TimeSpan(offsetHours, offsetMinutes, default(int));

            if (negativeOffset)
            {
                offset = offset.Negate();
            }

            return new DateTimeOffset(year, month, day, hour, minute, second, milliseconds, offset);
        }

        /// <summary>
        /// Forward-only helpers over an ASCII byte array. Each takes the index by reference and
        /// leaves it just past what it consumed.
        /// </summary>
        internal static class ByteScanner
        {
            /// <summary>
            /// ASCII codes for '+', '-', 'T', 'Z', ':' and '.'.
            /// </summary>
            public const byte BYTE_PLUS = 0x2B;
            public const byte BYTE_DASH = 0x2D;
            public const byte BYTE_T = 0x54;
            public const byte BYTE_Z = 0x5A;
            public const byte BYTE_COLON = 0x3A;
            public const byte BYTE_DOT = 0x2E;

            /// <summary>
            /// Reads a run of decimal digits starting at index, which must be inside the array and
            /// point at a digit, or the call throws. It stops on the first non-digit, leaving index
            /// on it, or at length. For "12:30" from index 0 it returns 12 with index 2.
            /// </summary>
            public static int ScanInt32(byte[] bytes, ref int index, int length)
            {
                var value = default(int);
                var currentChar = bytes[index];

                currentChar = (byte)(currentChar - 0x30);

                // Subtracting 0x30 within a byte wraps characters below '0' to large values, so
                // only results 0 to 9 pass. Shifting right by three admits 0 to 7, and 8 and 9 are
                // allowed explicitly. A '-' (0x2D) becomes 0xFD and is rejected.
                if ((currentChar >> 3) != 0 && currentChar != 0x8 && currentChar != 0x9)
                {
                    // is not in the range [0x30, 0x39]
                    throw new InvalidOperationException("Invalid RFC 3339 Date");
                }

                value = currentChar;

                while (++index != length)
                {
                    {
                        currentChar = bytes[index];

                        currentChar = (byte)(currentChar - 0x30);

                        if ((currentChar >> 3) != 0 && currentChar != 0x8 && currentChar != 0x9)
                        {
                            // is not in the range [0x30, 0x39]
                            break;
                        }
                    }

                    {
                        value = (value * 10) + currentChar;
                    }
                }

                return value;
            }

            /// <summary>
            /// Reads digits as a decimal fraction, giving the first digit weight 0.1, the next 0.01
            /// and so on, so "375" yields 0.3 + 0.07 + 0.005 = 0.375. It applies the same
            /// first-digit requirement and stopping rule as ScanInt32.
            /// </summary>
            public static decimal ScanAsFractionalNumberPart(byte[] bytes, ref int index, int length)
            {
                var currentChar = bytes[index];

                currentChar = (byte)(currentChar - 0x30);

                if ((currentChar >> 3) != 0 && currentChar != 0x8 && currentChar != 0x9)
                {
                    // is not in the range [0x30, 0x39]
                    throw new InvalidOperationException("Invalid RFC 3339 Date");
                }

                // This decimal constructor builds the integer 1 with a scale of 1, which is 0.1.
                var multiplicativePower = new decimal(1, 0, 0, false, 1);
                var result = currentChar * multiplicativePower;

                while (++index != length)
                {
                    {
                        currentChar = bytes[index];

                        currentChar = (byte)(currentChar - 0x30);

                        if ((currentChar >> 3) != 0 && currentChar != 0x8 && currentChar != 0x9)
                        {
                            // is not in the range [0x30, 0x39]
                            break;
                        }
                    }

                    {
                        multiplicativePower *= new decimal(1, 0, 0, false, 1);
                        result += currentChar * multiplicativePower;
                    }
                }

                return result;
            }

            /// <summary>
            /// Consumes one byte only when it matches; the caller must ensure index is below the
            /// array length.
            /// </summary>
            public static bool TryScanByte(byte[] bytes, byte seekByte, ref int index)
            {
                if (bytes[index] == seekByte)
                {
                    ++index;
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Consumes whichever byte comes next, with the same in-bounds precondition as
            /// TryScanByte.
            /// </summary>
            public static byte ScanByte(byte[] bytes, ref int index)
            {
                var currentChar = bytes[index];
                ++index;
                return currentChar;
            }
        }

        /// <summary>
        /// The caller must have opened the element. This method writes the text, if any, and always
        /// closes it, so a null value leaves an empty element.
        /// </summary>
        Task IXmlSerializer<DateTimeOffset?>.SerializeAsync(DateTimeOffset? element, XmlWriter xmlWriter)
        {
            if (element.HasValue == false)
            {
                xmlWriter.WriteEndElement();
                return Task.FromResult(0);
            }

            var str = GetString(element.Value);

            xmlWriter.WriteString(str);
            xmlWriter.WriteEndElement();

            return Task.FromResult(0);
        }

        /// <summary>
        /// Zero offsets are written with a literal Z, and others with the "+hh:mm"-style offset
        /// from zzz. Only whole seconds are written, so milliseconds read by ParseDateTimeOffset
        /// are not written back out.
        /// </summary>
        public static string GetString(DateTimeOffset value)
        {
            string str;

            if (value.Offset == TimeSpan.Zero)
            {
                str = value.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ssZ", CultureInfo.InvariantCulture);
            }
            else
            {
                str = value.ToString("yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture);
            }

            return str;
        }

        /// <summary>
        /// Follows the same flow as the date-time reader: reader errors throw directly, and parse
        /// errors fault the task.
        /// </summary>
        Task<TimeSpan?> IXmlSerializer<TimeSpan?>.DeserializeAsync(XmlReader xmlReader)
        {
            var dateString = xmlReader.ReadElementContentAsString();

            var taskSource = new TaskCompletionSource<TimeSpan?>();

            try
            {
                taskSource.SetResult(ParseTimeSpan(dateString));
            }
            catch (Exception e)
            {
                taskSource.SetException(e);
            }

            return taskSource.Task;
        }

        /// <summary>
        /// Parses "hours:minutes" with digit runs of any length, and anything after the minute
        /// digits is ignored. "08:30" gives 8 h 30 min. "25:00" gives one day and one hour because
        /// TimeSpan carries the extra hours into days.
        /// </summary>
        public static TimeSpan? ParseTimeSpan(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return null;
            }

            var bytes = Encoding.ASCII.GetBytes(str);
            var length = bytes.Length;
            var indx = 0;

            var hours = ByteScanner.ScanInt32(bytes, ref indx, length);

            if (indx == length || ByteScanner.TryScanByte(bytes, ByteScanner.BYTE_COLON, ref indx) == false)
            {
                throw new InvalidOperationException("Invalid RFC 3339 Date: missing hours-minutes separator");
            }

            var minutes = ByteScanner.ScanInt32(bytes, ref indx, length);

            return new TimeSpan(hours, minutes, default(int));
        }

        /// <summary>
        /// As with the date-time writer, a null value produces an empty element, which this method
        /// closes.
        /// </summary>
        Task IXmlSerializer<TimeSpan?>.SerializeAsync(TimeSpan? element, XmlWriter xmlWriter)
        {
            if (element.HasValue == false)
            {
                xmlWriter.WriteEndElement();
                return Task.FromResult(0);
            }

            var value = GetString(element.Value);

            xmlWriter.WriteString(value);
            xmlWriter.WriteEndElement();

            return Task.FromResult(0);
        }

        /// <summary>
        /// Rejects negative spans, and rejects spans with days unless their hours and minutes are
        /// zero. Days are folded into the hour count and seconds are dropped, so exactly one day
        /// formats as "24:00" and 90 seconds as "00:01".
        /// </summary>
        public static string GetString(TimeSpan value)
        {
            if (value.Ticks < 0)
            {
                throw new ArgumentOutOfRangeException("element", "TimeSpan cannot be negative");
            }

            if (value.Days > 0)
            {
                if (value.Hours > 0 || value.Minutes > 0)
                {
                    throw new ArgumentOutOfRangeException("element", "TimeSpan cannot exceed a day");
                }
            }

            return string.Format("{0:00}:{1:00}", value.Days * 24 + value.Hours, value.Minutes);
        }
    }
}

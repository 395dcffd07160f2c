/*
 * Converts WPF DataGridLength column widths to and from the text of an XML element. Three text
 * forms are used: "Auto", a number followed by "*" for star sizing, and a plain number for pixels.
 * Reading falls back to Auto with value 1 whenever the text is empty or cannot be parsed. Writing
 * emits the text and then closes the element, so the caller must already have opened it.
 */
using Solridex.Core;
using System;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace Solridex.InSync.Subsystems.Preferences
{
    public class DataGridLengthXmlSerializer : IXmlSerializer<DataGridLength>
    {
        public Task<DataGridLength> DeserializeAsync(System.Xml.XmlReader xmlReader)
        {
            var value = xmlReader.ReadElementContentAsString();
            if (String.IsNullOrEmpty(value))
            {
                return Task.FromResult(new DataGridLength(1, DataGridLengthUnitType.Auto));
            }

            // The comparison ignores case, so "auto" and "AUTO" also give Auto.
            if (StringComparer.InvariantCultureIgnoreCase.Compare(value, "Auto") == 0)
            {
                return Task.FromResult(new DataGridLength(1, DataGridLengthUnitType.Auto));
            }

            // For "2.5*" the substring "2.5" parses to Star 2.5, while "x*" falls back to Auto.
            if (value.EndsWith("*"))
            {
                if (!Double.TryParse(value.Substring(0, value.Length - 1), out var length))
                {
                    return Task.FromResult(new DataGridLength(1, DataGridLengthUnitType.Auto));
                }
                return Task.FromResult(new DataGridLength(length, DataGridLengthUnitType.Star));
            }

            if (!Double.TryParse(value, out var pixelLength))
            {
                return Task.FromResult(new DataGridLength(1, DataGridLengthUnitType.Auto));
            }

            return Task.FromResult(new DataGridLength(pixelLength, DataGridLengthUnitType.Pixel));
        }

        public Task SerializeAsync(DataGridLength element, System.Xml.XmlWriter xmlWriter)
        {
            switch (element.UnitType)
            {
                case DataGridLengthUnitType.Auto:
                    xmlWriter.WriteString("Auto");
                    break;
                case DataGridLengthUnitType.Pixel:
                    xmlWriter.WriteString(element.Value.ToString());
                    break;
                case DataGridLengthUnitType.Star:
                    xmlWriter.WriteString(element.Value.ToString() + "*");
                    break;
                // DataGridLength also has SizeToCells and SizeToHeader unit types, and both end
                // here.
                default:
                    throw new NotSupportedException();
            }
            // This closes an element that the caller opened before calling.
            xmlWriter.WriteEndElement();

            return Task.FromResult(0);
        }
    }
}

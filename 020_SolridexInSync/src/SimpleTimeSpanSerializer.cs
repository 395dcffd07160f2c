using System;
using System.Xml;
using System.Threading.Tasks;
using Solridex.Core;

namespace Solridex.InSync
{
	/// <summary>
	/// An <see cref="IXmlSerializer{T}"/> that serializes between <see cref="TimeSpan"/> values and their XML roundtrip string format.
	/// </summary>
	public class SimpleTimeSpanSerializer : IXmlSerializer<TimeSpan?>
	{
		public async Task<TimeSpan?> DeserializeAsync(XmlReader xmlReader)
		{
			// Empty or unparseable text gives null.
			return TimeSpan.TryParse(await xmlReader.ReadElementContentAsStringAsync(), out var value)
				? (TimeSpan?)value
				: null;
		}

		/// <summary>
		/// The caller writes the start element. TimeSpan.ToString gives the constant format that
		/// TryParse reads back. Null writes an empty element, which deserializes to null.
		/// </summary>
		public async Task SerializeAsync(TimeSpan? element, XmlWriter xmlWriter)
		{
			if (element != null)
			{
				xmlWriter.WriteString(element.Value.ToString());
			}

			await xmlWriter.WriteEndElementAsync();
		}
	}
}

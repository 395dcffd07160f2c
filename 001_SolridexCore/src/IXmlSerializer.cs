using System.Threading.Tasks;
using System.Xml;

namespace Solridex.Core
{
    /// <summary>
    /// Reads and writes one T as XML. SerializeAsync writes the content of an element the caller
    /// has already started and then ends it; DeserializeAsync expects the reader on the element
    /// and leaves it past the element's end.
    /// </summary>
    public interface IXmlSerializer<T>
    {
        Task SerializeAsync(T element, XmlWriter xmlWriter);

        Task<T> DeserializeAsync(XmlReader xmlReader);
    }
}

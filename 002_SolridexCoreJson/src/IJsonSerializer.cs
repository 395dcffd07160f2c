using System.Threading.Tasks;

namespace Solridex.Core
{
    /// <summary>
    /// Reads and writes one T as a JSON value. DeserializeAsync starts with the reader on the
    /// value's first token and leaves it on the value's last token.
    /// </summary>
    public interface IJsonSerializer<T>
    {
        Task SerializeAsync(T element, IJsonWriter writer);

        Task<T> DeserializeAsync(IJsonReader reader);
    }
}

using System.Threading.Tasks;

namespace Solridex.Core
{
    /// <summary>
    /// Reads JSON one token at a time. TokenType is None before the first read and at the end.
    /// </summary>
    public interface IJsonReader
    {
        JsonToken TokenType { get; }

        /// <summary>
        /// The name for PropertyName, the text for String, the boxed number for Number and the
        /// bool for Boolean; null otherwise.
        /// </summary>
        object Value { get; }

        /// <summary>
        /// Moves to the next token; false at the end of input.
        /// </summary>
        Task<bool> ReadAsync();

        /// <summary>
        /// On a property name or the start of an object or array, moves to the last token of its
        /// value; on any other token, stays.
        /// </summary>
        Task SkipAsync();
    }
}

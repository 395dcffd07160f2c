/*
 * Wraps an EnumToString for the same enum, adding a null branch in each direction and passing
 * every other value through.
 */
namespace Solridex.Core.Injections
{
    /// <summary>
    /// As EnumToString, with null mapping to null both ways.
    /// </summary>
    public class NullableEnumToString<T> : IReversibleInjection<T?, string> where T : struct
    {
        private readonly IReversibleInjection<T, string> inner;

        private NullableEnumToString(bool ignoreCase)
        {
            this.inner = EnumToString<T>.Create(ignoreCase);
        }

        public static IReversibleInjection<T?, string> Create(bool ignoreCase = false)
        {
            return new NullableEnumToString<T>(ignoreCase);
        }

        public string Apply(T? value)
        {
            return value.HasValue ? this.inner.Apply(value.Value) : null;
        }

        public bool TryReverse(string value, out T? result)
        {
            // Starts as null so the false path leaves a null result, and null text counts as a
            // successful reverse to null.
            result = null;
            if (value == null)
            {
                return true;
            }
            // The inner EnumToString does the parse, with the ignoreCase given to Create.
            if (this.inner.TryReverse(value, out T parsed))
            {
                result = parsed;
                return true;
            }
            return false;
        }
    }
}

using System;

namespace Solridex.Core.Injections
{
    /// <summary>
    /// An enum value and its name. Text that names no member does not reverse.
    /// </summary>
    public class EnumToString<T> : IReversibleInjection<T, string> where T : struct
    {
        private readonly bool ignoreCase;

        private EnumToString(bool ignoreCase)
        {
            this.ignoreCase = ignoreCase;
        }

        public static IReversibleInjection<T, string> Create(bool ignoreCase = false)
        {
            return new EnumToString<T>(ignoreCase);
        }

        public string Apply(T value)
        {
            return value.ToString();
        }

        public bool TryReverse(string value, out T result)
        {
            return Enum.TryParse(value, this.ignoreCase, out result);
        }
    }
}

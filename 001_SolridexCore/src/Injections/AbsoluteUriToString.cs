using System;

namespace Solridex.Core.Injections
{
    /// <summary>
    /// An absolute Uri and its text. Null maps to null; text that is not an absolute URI does not
    /// reverse.
    /// </summary>
    public class AbsoluteUriToString : IReversibleInjection<Uri, string>
    {
        private AbsoluteUriToString() {}

        public static readonly IReversibleInjection<Uri, string> Instance = new AbsoluteUriToString();

        public string Apply(Uri value)
        {
            return value?.AbsoluteUri;
        }

        public bool TryReverse(string value, out Uri result)
        {
            if (value == null)
            {
                result = null;
                return true;
            }
            return Uri.TryCreate(value, UriKind.Absolute, out result);
        }
    }
}

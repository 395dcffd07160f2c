using System;

namespace Solridex.Core.Http
{
    /// <summary>
    /// The user and password of an HTTP Basic authorization.
    /// </summary>
    public struct BasicAuthorization
    {
        public BasicAuthorization(string user, string pass)
        {
            User = user;
            Pass = pass;
        }

        public string User { get; }
        public string Pass { get; }
    }

    /// <summary>
    /// A Basic authorization and its header text, "Basic " followed by base64 of "user:pass" in
    /// UTF-8 (RFC 7617). Null maps to null; text with another scheme, bad base64 or no colon does
    /// not reverse.
    /// </summary>
    public class BasicAuthorizationStringInjection : IReversibleInjection<BasicAuthorization?, string>
    {
        private const string Scheme = "Basic ";

        private BasicAuthorizationStringInjection() {}

        public static readonly BasicAuthorizationStringInjection Instance = new BasicAuthorizationStringInjection();

        public string Apply(BasicAuthorization? value)
        {
            if (!value.HasValue)
            {
                return null;
            }
            var bytes = TextEncodings.UTF8.GetBytes(value.Value.User + ":" + value.Value.Pass);
            return Scheme + Convert.ToBase64String(bytes);
        }

        public bool TryReverse(string value, out BasicAuthorization? result)
        {
            result = null;
            if (value == null)
            {
                return true;
            }
            if (!value.StartsWith(Scheme, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            string decoded;
            try
            {
                decoded = TextEncodings.UTF8.GetString(Convert.FromBase64String(value.Substring(Scheme.Length).Trim()));
            }
            catch (FormatException)
            {
                return false;
            }

            int colon = decoded.IndexOf(':');
            if (colon < 0)
            {
                return false;
            }
            result = new BasicAuthorization(decoded.Substring(0, colon), decoded.Substring(colon + 1));
            return true;
        }
    }
}

using System;
using System.Security.Cryptography;

namespace Solridex.Core
{
    /// <summary>
    /// The alphabet GetRandomString encodes the random bytes in.
    /// </summary>
    public enum RandomStringRange
    {
        /// <summary>
        /// Base64 with '-' and '_' for '+' and '/' and no '=' padding (RFC 4648 section 5).
        /// </summary>
        Base64URL,
    }

    public static class RandomNumberGeneratorExtensions
    {
        /// <summary>
        /// Draws numberOfBytes random bytes and encodes them; 32 bytes give 43 Base64URL
        /// characters.
        /// </summary>
        public static string GetRandomString(
            this RandomNumberGenerator randomNumberGenerator, int numberOfBytes, RandomStringRange range)
        {
            var bytes = new byte[numberOfBytes];
            randomNumberGenerator.GetBytes(bytes);

            switch (range)
            {
                case RandomStringRange.Base64URL:
                    return Convert.ToBase64String(bytes)
                        .Replace('+', '-')
                        .Replace('/', '_')
                        .TrimEnd('=');
                default:
                    throw new ArgumentOutOfRangeException(nameof(range), range, null);
            }
        }
    }
}

/*
 * Tests CryptoProvider and HashProvider. String encryption round-trips, and its result depends on
 * both password and salt. Stream encryption round-trips through a MemoryStream that stays usable
 * after the crypto streams are disposed. Hash validation accepts a freshly computed hash and
 * throws for null and for a plain 20-byte array.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Solridex.Encryption;
using Xunit;

namespace Solridex.Support.Tests
{
    public class EncryptionTests
    {
        private static CryptoProvider Create(byte password, string salt)
        {
            // The password is the given byte repeated 16 times and the salt is the UTF-8 bytes of
            // the string; the other two constructor arguments are the same for every provider
            // here.
            return new CryptoProvider(Enumerable.Repeat(password, 16).ToArray(), Encoding.UTF8.GetBytes(salt), new byte[16], true);
        }

        [Fact]
        public void StringRoundTripsAndAWrongKeyIsRefused()
        {
            using (var crypto = Create(1, "rec1"))
            using (var otherSalt = Create(1, "rec2"))
            using (var otherPassword = Create(2, "rec1"))
            {
                var encrypted = crypto.Encrypt("user name");

                Assert.Equal("user name", crypto.Decrypt(encrypted));
                // The same password with another salt must give different ciphertext.
                Assert.NotEqual(encrypted, otherSalt.Encrypt("user name"));
                // Decrypting with another password must throw a CryptographicException or a
                // subclass rather than return text.
                Assert.ThrowsAny<CryptographicException>(() => otherPassword.Decrypt(encrypted));
            }
        }

        [Fact]
        public void StreamRoundTripsAndLeavesTheFileStreamOpen()
        {
            // 5000 bytes cycling through every byte value from 0 to 255.
            var data = Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray();
            var file = new MemoryStream();
            using (var crypto = Create(0, "package"))
            {
                using (var encryptor = crypto.CreateEncryptor())
                using (var stream = encryptor.GetEncryptingStream(file).Wrap())
                {
                    stream.Write(data, 0, data.Length);
                    // Position counts the plain bytes written, not the ciphertext.
                    Assert.Equal(data.Length, stream.Position);
                }
                // The stored bytes must differ from the plain data.
                Assert.NotEqual(data, file.ToArray().Take(data.Length));

                // Setting Position would throw if disposing the encrypting stream had disposed the
                // MemoryStream, so this also shows it was left open.
                file.Position = 0;
                var read = new MemoryStream();
                using (var decryptor = crypto.CreateDecryptor())
                using (var stream = decryptor.GetDecryptingStream(file).Wrap())
                {
                    stream.CopyTo(read);
                }
                Assert.Equal(data, read.ToArray());
            }
        }

        [Fact]
        public void HashProviderRefusesABadHash()
        {
            using (var hash = HashProvider.Create(true))
            {
                HashProvider.ThrowIfHashIsInvalid(hash.ComputeHash(new byte[] { 1, 2, 3 }));
            }
            Assert.Throws<CryptographicException>(() => HashProvider.ThrowIfHashIsInvalid(null));
            Assert.Throws<CryptographicException>(() => HashProvider.ThrowIfHashIsInvalid(new byte[20]));
        }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Solridex.Encryption
{
	/// <summary>
	/// AES (CBC, PKCS7) with a key made from a password and a salt, and a given IV. Strings are
	/// encrypted from UTF-8 to Base64 text and back.
	/// </summary>
	public class CryptoProvider : IDisposable
	{
		private readonly SymmetricAlgorithm algorithm;

		/// <summary>
		/// The key is the SHA-256 hash of the password followed by the salt. With
		/// useFipsAlgorithm, the FIPS-validated implementations of the platform are used.
		/// </summary>
		public CryptoProvider(byte[] password, byte[] salt, byte[] iv, bool useFipsAlgorithm)
		{
			algorithm = useFipsAlgorithm ? (SymmetricAlgorithm)new AesCryptoServiceProvider() : new AesManaged();
			algorithm.Mode = CipherMode.CBC;
			algorithm.Padding = PaddingMode.PKCS7;
			using (var hash = HashProvider.Create(useFipsAlgorithm))
			{
				algorithm.Key = hash.ComputeHash(password.Concat(salt).ToArray());
			}
			algorithm.IV = iv;
		}

		public ICryptoTransform CreateEncryptor()
		{
			return algorithm.CreateEncryptor();
		}

		public ICryptoTransform CreateDecryptor()
		{
			return algorithm.CreateDecryptor();
		}

		public string Encrypt(string text)
		{
			using (var encryptor = CreateEncryptor())
			{
				var bytes = Encoding.UTF8.GetBytes(text);
				return Convert.ToBase64String(encryptor.TransformFinalBlock(bytes, 0, bytes.Length));
			}
		}

		/// <summary>
		/// Throws a CryptographicException when the text was not encrypted with this key.
		/// </summary>
		public string Decrypt(string encryptedText)
		{
			using (var decryptor = CreateDecryptor())
			{
				var bytes = Convert.FromBase64String(encryptedText);
				return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(bytes, 0, bytes.Length));
			}
		}

		public void Dispose()
		{
			algorithm.Dispose();
		}
	}
}

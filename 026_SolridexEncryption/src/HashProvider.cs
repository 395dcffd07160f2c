using System;
using System.Security.Cryptography;

namespace Solridex.Encryption
{
	/// <summary>
	/// The hash the program uses for file checksums (SHA-256).
	/// </summary>
	public static class HashProvider
	{
		private const int HashSizeInBytes = 32;

		/// <summary>
		/// With useFipsAlgorithm, the FIPS-validated implementation of the platform is used.
		/// </summary>
		public static HashAlgorithm Create(bool useFipsAlgorithm)
		{
			if (useFipsAlgorithm)
				return new SHA256CryptoServiceProvider();
			return new SHA256Managed();
		}

		/// <summary>
		/// Throws when the hash is missing or not the size of a hash made by Create.
		/// </summary>
		public static void ThrowIfHashIsInvalid(byte[] hash)
		{
			if (hash == null || hash.Length != HashSizeInBytes)
				throw new CryptographicException("Invalid hash");
		}
	}
}

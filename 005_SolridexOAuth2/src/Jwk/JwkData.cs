/*
 * Holds one JSON Web Key; the serializer fills the named properties and puts every other member
 * into KeyTypeParameters.
 */
using System.Collections.Generic;

namespace Solridex.OAuth2.Jwk
{
	public class JwkData
	{
		public string KeyType { get; set; }
		public string KeyId { get; set; }
		public string Use { get; set; }
		public string Algorithm { get; set; }

		public IReadOnlyList<string> KeyOperations { get; set; }
		public IReadOnlyList<string> CertificateChain { get; set; }
		public string CertificateThumbprintSHA1 { get; set; }
		public string CertificateThumbprintSHA256 { get; set; }
		/// <summary>
		/// Starts empty so the deserializer can Add to it without a null check.
		/// </summary>
		public Dictionary<string, string> KeyTypeParameters { get; set; } = new Dictionary<string, string>();
	}
}

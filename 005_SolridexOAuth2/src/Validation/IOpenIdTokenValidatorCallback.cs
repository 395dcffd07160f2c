using System.Threading.Tasks;
using Microsoft.IdentityModel.Tokens;

namespace Solridex.OAuth2.Validation
{
	/// <summary>
	/// What an id_token is checked against. A null audience or issuer is not checked; a null nonce
	/// means the token must carry none.
	/// </summary>
	public interface IOpenIdTokenValidatorCallback
	{
		/// <summary>
		/// keyId is the kid of the token header, or null when it has none.
		/// </summary>
		Task<SecurityKey> GetPublicSigningKeyAsync(string keyId);

		string GetAudience();
		string GetIssuer();
		string GetNonce();
	}
}

using System;
using System.Threading.Tasks;

namespace Solridex.OAuth2.Validation
{
	/// <summary>
	/// Lookups for an authorization_code token request; a null result means not found.
	/// </summary>
	public interface ICodeGrantTokenRequestValidatorCallback<TClientData, TGrantData>
	{
		Task<TClientData> GetClientAsync(string clientId);

		Task<TGrantData> GetCodeGrantAsync(TClientData clientData, Uri redirectUri, string code);
	}
}

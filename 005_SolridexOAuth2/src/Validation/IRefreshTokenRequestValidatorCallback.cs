using System.Threading.Tasks;

namespace Solridex.OAuth2.Validation
{
	/// <summary>
	/// Lookups for a refresh_token token request; a null result means not found.
	/// </summary>
	public interface IRefreshTokenRequestValidatorCallback<TClientData, TRefreshTokenGrantData>
	{
		Task<TClientData> GetClientAsync(string clientId);

		Task<TRefreshTokenGrantData> GetRefreshTokenGrantAsync(TClientData clientData, string refreshToken);
	}
}

using System.Threading.Tasks;

namespace Solridex.OAuth2.Validation
{
	/// <summary>
	/// Looks up the registered client of an authorization request.
	/// </summary>
	public interface IAuthorizationRequestValidatorCallback<TClientData>
	{
		Task<TClientData> GetClientAsync(string clientId);
	}
}

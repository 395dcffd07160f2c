using System.Threading.Tasks;

namespace Solridex.OAuth2
{
	/// <summary>
	/// The client end of the back channel: posts a token request straight to the server.
	/// </summary>
	public interface ITokenChannelClient
	{
		Task<BackChannelResponse> PostAsync(ITokenChannelRequest request);
	}
}

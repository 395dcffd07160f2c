using System;
using System.Threading.Tasks;
using Solridex.OAuth2;

namespace Solridex.OAuth2.Tests
{
	/// <summary>
	/// Hands the client's token request straight to a server flow in the same process.
	/// </summary>
	class LoopbackTokenChannel : ITokenChannelClient
	{
		private readonly Func<ITokenChannelRequest, Task<BackChannelResponse>> server;

		public LoopbackTokenChannel(Func<ITokenChannelRequest, Task<BackChannelResponse>> server)
		{
			this.server = server;
		}

		public Task<BackChannelResponse> PostAsync(ITokenChannelRequest request) => server(request);
	}
}

using System;
using System.Threading;
using System.Threading.Tasks;
using Solridex.WpfPatterns.Messages;
using Xunit;

namespace Solridex.InSync.Tests
{
	/// <summary>
	/// The browser starts a second copy with the login redirect; it forwards the URI to the
	/// running copy's login page under the redirect's state, as App.OnStartup and WebLoginPage do.
	/// </summary>
	public class StartLoginRedirectTests
	{
		[Fact]
		public async Task RedirectReachesTheLoginWaitingForItsState()
		{
			var applicationId = "t3-" + Guid.NewGuid().ToString("N");
			var redirect = new Uri("com.example.insync6://app/shadowsync/logincompleted?code=a%2Bb%20c&state=Xy-_9");
			using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(20)))
			using (var listener = new MessageListener())
			{
				// The running copy's login page waits under the authorization id it sent as state.
				listener.Initialize(applicationId, "Xy-_9");
				var received = listener.ReceiveMessageAsync(timeout.Token);

				Assert.True(ServiceProxy.ServiceProxy.TryParseAuthorizationResponseUri(redirect, out var authorizationId));
				using (var sender = new MessageSender())
				{
					sender.Initialize(applicationId, authorizationId);
					await sender.SendMessageAsync(redirect.ToString(), timeout.Token);
				}

				Assert.Equal(redirect.AbsoluteUri, new Uri(await received).AbsoluteUri);
			}
		}
	}
}

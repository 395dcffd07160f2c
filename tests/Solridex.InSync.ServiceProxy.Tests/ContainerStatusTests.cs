/*
 * Checks how ServiceProxy.ToContainerStatus turns an HTTP status code into a ContainerStatus, one
 * case per InlineData row.
 */
using System.Net;
using Xunit;

namespace Solridex.InSync.ServiceProxy.Tests
{
	public class ContainerStatusTests
	{
		/// <summary>
		/// Gateway and timeout codes (502, 503, 504, 408) and 407 count as connection failures; 404
		/// is NotFound, 401 a session token error, and 403 and 500 plain failures.
		/// </summary>
		[Theory]
		[InlineData(HttpStatusCode.BadGateway, ContainerStatus.ConnectionFailure)]
		[InlineData(HttpStatusCode.ServiceUnavailable, ContainerStatus.ConnectionFailure)]
		[InlineData(HttpStatusCode.GatewayTimeout, ContainerStatus.ConnectionFailure)]
		[InlineData(HttpStatusCode.RequestTimeout, ContainerStatus.ConnectionFailure)]
		[InlineData(HttpStatusCode.ProxyAuthenticationRequired, ContainerStatus.ConnectionFailure)]
		[InlineData(HttpStatusCode.NotFound, ContainerStatus.NotFound)]
		[InlineData(HttpStatusCode.Unauthorized, ContainerStatus.SessionTokenError)]
		[InlineData(HttpStatusCode.Forbidden, ContainerStatus.Failure)]
		[InlineData(HttpStatusCode.InternalServerError, ContainerStatus.Failure)]
		public void StatusCodeMapsToContainerStatus(HttpStatusCode statusCode, ContainerStatus status)
		{
			Assert.Equal(status, ServiceProxy.ToContainerStatus(statusCode));
		}
	}
}

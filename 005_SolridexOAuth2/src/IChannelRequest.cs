/*
 * A request as an endpoint URI plus separate query and form parameter sets.
 */
using System;

namespace Solridex.OAuth2
{
	public interface IChannelRequest
	{
		Uri Endpoint { get; }
		ChannelParameters Query { get; }
		ChannelParameters Form { get; }
	}
}

using System;

namespace Solridex.OAuth2
{
	/// <summary>
	/// Builds channel requests. The parameter collections are kept as given, not copied.
	/// </summary>
	public static class ChannelRequestFactory
	{
		/// <summary>
		/// A request that is only an address, such as the redirect back to the client; the query of
		/// the address becomes the request's Query.
		/// </summary>
		public static IChannelRequest Uri(Uri uri)
		{
			if (uri.TrySplitQuery(out var endpoint, out var query, out _))
			{
				return new ChannelRequest(endpoint, query, null);
			}
			return new ChannelRequest(uri, null, null);
		}

		public static IChannelRequest Query(Uri endpoint, ChannelParameters query)
		{
			return new ChannelRequest(endpoint, query, null);
		}

		public static IChannelRequest Form(Uri endpoint, ChannelParameters query = null, ChannelParameters parameters = null)
		{
			return new ChannelRequest(endpoint, query ?? ChannelParameters.Empty, parameters);
		}

		public static ITokenChannelRequest AsTokenChannelRequest(this IChannelRequest request, ClientCredentials credentials = null)
		{
			return new TokenChannelRequest(request.Endpoint, request.Query, request.Form, credentials);
		}

		/// <summary>
		/// The query and form values together; a name in both gets the query values first.
		/// </summary>
		public static ChannelParameters CombineAllParameters(this IChannelRequest request)
		{
			var parameters = new MutableChannelParameters();
			foreach (var source in new[] { request.Query, request.Form })
			{
				if (source != null)
				{
					foreach (var parameter in source)
					{
						parameters.InsertAll(parameter.Key, parameter.Value);
					}
				}
			}
			return parameters;
		}

		private class ChannelRequest : IChannelRequest
		{
			public ChannelRequest(Uri endpoint, ChannelParameters query, ChannelParameters form)
			{
				Endpoint = endpoint;
				Query = query;
				Form = form;
			}

			public Uri Endpoint { get; }
			public ChannelParameters Query { get; }
			public ChannelParameters Form { get; }
		}

		private class TokenChannelRequest : ChannelRequest, ITokenChannelRequest
		{
			public TokenChannelRequest(Uri endpoint, ChannelParameters query, ChannelParameters form, ClientCredentials credentials)
				: base(endpoint, query, form)
			{
				Credentials = credentials;
			}

			public ClientCredentials Credentials { get; }
		}
	}
}

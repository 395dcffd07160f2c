using System.IO;
using Solridex.Core;
using Solridex.Core.Json;

namespace Solridex.OAuth2
{
	/// <summary>
	/// The JSON reply of the token endpoint: Success for a token, Error for an error reply.
	/// </summary>
	public abstract class BackChannelResponse
	{
		private readonly string json;

		private BackChannelResponse(string json)
		{
			this.json = json;
		}

		/// <summary>
		/// A new reader over the reply on every read; null when the reply has no JSON.
		/// </summary>
		public IJsonReader JsonReader => json == null ? null : new NewtonsoftJsonReader(new StringReader(json));

		public sealed class Success : BackChannelResponse
		{
			public Success(string json) : base(json)
			{
			}
		}

		public sealed class Error : BackChannelResponse
		{
			public Error(string json) : base(json)
			{
			}
		}
	}
}

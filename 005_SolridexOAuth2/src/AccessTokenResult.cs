using System.Collections.Generic;

namespace Solridex.OAuth2
{
	/// <summary>
	/// Outcome of a token request: Success with the token, Error with the server's error reply, or
	/// Failure when no reply could be read.
	/// </summary>
	public abstract class AccessTokenResult<TAccessToken>
	{
		private AccessTokenResult()
		{
		}

		public sealed class Success : AccessTokenResult<TAccessToken>
		{
			public Success(TAccessToken accessToken, IReadOnlyDictionary<string, string> extensionParameters)
			{
				AccessToken = accessToken;
				ExtensionParameters = extensionParameters;
			}

			public TAccessToken AccessToken { get; }

			/// <summary>
			/// The reply's members that the token type has no property for.
			/// </summary>
			public IReadOnlyDictionary<string, string> ExtensionParameters { get; }
		}

		public sealed class Error : AccessTokenResult<TAccessToken>
		{
			public Error(TAccessToken errorAccessToken)
			{
				ErrorAccessToken = errorAccessToken;
			}

			public TAccessToken ErrorAccessToken { get; }
		}

		public sealed class Failure : AccessTokenResult<TAccessToken>
		{
			public Failure(string reason)
			{
				Reason = reason;
			}

			public string Reason { get; }
		}
	}
}

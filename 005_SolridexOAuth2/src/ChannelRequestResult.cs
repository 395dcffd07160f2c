namespace Solridex.OAuth2
{
	/// <summary>
	/// Outcome of parsing a channel request: Success with the request and the parameters it did not
	/// use, or Failure with the reason.
	/// </summary>
	public abstract class ChannelRequestResult<TRequest>
	{
		private ChannelRequestResult()
		{
		}

		public sealed class Success : ChannelRequestResult<TRequest>
		{
			public Success(TRequest request, ChannelParameters extensionParameters)
			{
				Request = request;
				ExtensionParameters = extensionParameters;
			}

			public TRequest Request { get; }
			public ChannelParameters ExtensionParameters { get; }
		}

		public sealed class Failure : ChannelRequestResult<TRequest>
		{
			public Failure(string reason)
			{
				Reason = reason;
			}

			public string Reason { get; }
		}
	}
}

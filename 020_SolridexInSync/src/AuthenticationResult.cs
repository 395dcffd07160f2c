/*
 * Defines four result hierarchies for authentication calls. They differ in whether a success
 * carries data and whether a failure carries typed error data. Each outer class is the base of its
 * own nested Success, Failure and Canceled classes, so a caller gets the outer type and branches
 * on which nested type the instance is. Values are set only through constructors, and the private
 * setters keep them fixed afterwards.
 */
using Solridex.ShadowSync.Model;

namespace Solridex.InSync
{
	// ===== NO DATA, NO ERROR DATA =====
	public class AuthenticationResult
	{
		public class Success : AuthenticationResult
		{
			
		}

		public class Failure : AuthenticationResult
		{
			public string ErrorMessage { get; private set; }

			public Failure(string errorMessage)
			{
				this.ErrorMessage = errorMessage;
			}
		}

		/// <summary>
		/// Canceled carries nothing; it marks an attempt that ended with neither a success nor an
		/// error message.
		/// </summary>
		public class Canceled : AuthenticationResult
		{

		}
	}

	// ===== DATA, NO ERROR DATA =====
	public class AuthenticationResult<TData>
	{
		public class Success : AuthenticationResult<TData>
		{
			public TData Data { get; private set; }

			public Success(TData data)
			{
				Data = data;
			}
		}

		public class Failure : AuthenticationResult<TData>
		{
			public string ErrorMessage { get; private set; }

			public Failure(string errorMessage)
			{
				this.ErrorMessage = errorMessage;
			}
		}

		public class Canceled : AuthenticationResult<TData>
		{

		}
	}

	// ===== ERROR DATA, NO DATA =====
	public class AuthenticationResultWithErrorData<TErrorData>
	{
		public class Success : AuthenticationResultWithErrorData<TErrorData>
		{
			
		}

		public class Failure : AuthenticationResultWithErrorData<TErrorData>
		{
			public string ErrorMessage { get; private set; }
			public TErrorData ErrorData { get; private set; }

			/// <summary>
			/// With this constructor ErrorData stays at default(TErrorData), for example null for a
			/// class type such as ChangePasswordErrorData, so readers must allow for its absence.
			/// </summary>
			public Failure(string errorMessage)
			{
				this.ErrorMessage = errorMessage;
			}

			public Failure(string errorMessage, TErrorData errorData)
			{
				this.ErrorMessage = errorMessage;
				this.ErrorData = errorData;
			}
		}

		public class Canceled : AuthenticationResultWithErrorData<TErrorData>
		{

		}
	}

	// ===== DATA AND ERROR DATA =====
	public class AuthenticationResultWithErrorData<TData, TErrorData>
	{
		public class Success : AuthenticationResultWithErrorData<TData, TErrorData>
		{
			public TData Data { get; private set; }

			public Success(TData data)
			{
				Data = data;
			}
		}

		public class Failure : AuthenticationResultWithErrorData<TData, TErrorData>
		{
			public string ErrorMessage { get; private set; }
			public TErrorData ErrorData { get; private set; }

			/// <summary>
			/// As with the single-argument failure above, ErrorData is left at its default value.
			/// </summary>
			public Failure(string errorMessage)
			{
				this.ErrorMessage = errorMessage;
			}

			public Failure(string errorMessage, TErrorData errorData)
			{
				this.ErrorMessage = errorMessage;
				this.ErrorData = errorData;
			}
		}

		public class Canceled : AuthenticationResultWithErrorData<TData, TErrorData>
		{

		}
	}
}

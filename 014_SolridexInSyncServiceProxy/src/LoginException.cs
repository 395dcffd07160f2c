/*
 * Carries why a login failed, as a LoginExceptionType fixed at construction. Password complexity
 * rules, a text response and locked minutes can be set afterwards.
 */
using Solridex.ShadowSync.Model;
using System;

namespace Solridex.InSync.ServiceProxy
{
	public class LoginException : Exception
	{
		public LoginExceptionType LoginExceptionType { get; private set; }
		public PasswordComplexitySettings PasswordComplexitySettings { get; set; }
		public string TextResponse { get; set; }
		public int MinutesLocked { get; set; }

		public LoginException( LoginExceptionType loginExceptionType )
			: base()
		{
			LoginExceptionType = loginExceptionType;
		}
	}
}

/*
 * Holds failure details for a password change: an expiry flag and complexity settings.
 */
using Solridex.ShadowSync.Model;

namespace Solridex.InSync
{
	public class ChangePasswordErrorData
	{
		public bool IsExpired { get; set; }
		public PasswordComplexitySettings PasswordComplexitySettings { get; set; }
	}
}

/*
 * Lists kinds of login failure, from invalid credentials to a general failure.
 */
namespace Solridex.InSync.ServiceProxy
{
    public enum LoginExceptionType
    {
        InvalidCredentials,
        AccountLocked,
        PasswordExpired,
        Unauthorized,
        Forbidden,
        Failure
    }
}

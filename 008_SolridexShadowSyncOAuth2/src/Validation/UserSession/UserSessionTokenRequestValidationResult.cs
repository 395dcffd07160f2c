/*
 * Defines the result of a user-session token validation as either Success, holding client, session
 * and validated data, or Error, holding an error code and an internal message.
 */
using Solridex.ShadowSync.OAuth2.Validation.UserSession;

namespace Solridex.ShadowSync.OAuth2.Validation.UserSession
{
    public abstract class UserSessionTokenRequestValidationResult<TClientData,TSessionData,TData>
    {
        /// <summary>
        /// Protected, so the base cannot be created directly; results are built through derived
        /// types such as the nested Success and Error.
        /// </summary>
        protected UserSessionTokenRequestValidationResult()
        {

        }

        public class Success : UserSessionTokenRequestValidationResult<TClientData,TSessionData,TData>
        {
            public TClientData ClientData { get; }
            public TSessionData SessionData { get; }
            public TData ValidatedData { get; }

            public Success(TClientData clientData, TSessionData sessionData, TData validatedData)
            {
                this.ClientData = clientData;
                this.SessionData = sessionData;
                this.ValidatedData = validatedData;
            }
        }

        /// <summary>
        /// Both values are fixed at construction and exposed read-only.
        /// </summary>
        public class Error : UserSessionTokenRequestValidationResult<TClientData,TSessionData,TData>
        {
            public Error(string errorCode, string internalMessage)
            {
                this.ErrorCode = errorCode;
                this.InternalMessage = internalMessage;
            }

            public string ErrorCode { get; }
            public string InternalMessage { get; }
        }
    }
}

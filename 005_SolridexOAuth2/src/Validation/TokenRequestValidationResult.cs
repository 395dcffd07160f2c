/*
 * Result types for token request validation: Success pairs client data with grant data, and Error
 * carries an error code and a separate message.
 */
namespace Solridex.OAuth2.Validation {
    public abstract class TokenRequestValidationResult<TClientData, TGrantData> {

        public class Success : TokenRequestValidationResult<TClientData, TGrantData> {

            public TClientData ClientData { get; }
            public TGrantData GrantData { get; }

            public Success(TClientData clientData, TGrantData grantData) {
                this.ClientData = clientData;
                this.GrantData = grantData;
            }

        }

        /// <summary>
        /// Holds an error code and a message string, both fixed at construction.
        /// </summary>
        public class Error : TokenRequestValidationResult<TClientData, TGrantData> {
            public Error(string errorCode, string internalMessage) {
                ErrorCode = errorCode;
                InternalMessage = internalMessage;
            }
            public string ErrorCode { get; }
            public string InternalMessage { get; }
        }

    }
}

/*
 * Result types for refresh-token request validation. Success bundles client data, grant data and
 * validated data, and Error carries an error code with a separate message string.
 */
using System.Collections.Generic;

namespace Solridex.OAuth2.Validation {
    /// <summary>
    /// Holds the scope list that survived refresh validation, stored as given.
    /// </summary>
    public class RefreshTokenValidatedData {

        public List<string> ValidScopes { get; }
        public RefreshTokenValidatedData(List<string> validScopes) {
            this.ValidScopes = validScopes;
        }

    }

    public abstract class RefreshTokenRequestValidationResult<TClientData, TRefreshTokenGrantData, TData> {

        public class Success : RefreshTokenRequestValidationResult<TClientData, TRefreshTokenGrantData, TData> {

            public TClientData ClientData { get; }
            /// <summary>
            /// Unlike ClientData and Data, this property can be replaced after construction.
            /// </summary>
            public TRefreshTokenGrantData RefreshTokenGrantData { get; set; }
            public TData Data { get; }

            public Success(TClientData clientData, TRefreshTokenGrantData refreshTokenGrantData, TData data) {
                this.ClientData = clientData;
                this.RefreshTokenGrantData = refreshTokenGrantData;
                this.Data = data;
            }

        }

        /// <summary>
        /// Both strings are stored unchanged, and either may be null.
        /// </summary>
        public class Error : RefreshTokenRequestValidationResult<TClientData, TRefreshTokenGrantData, TData> {
            public Error(string errorCode, string internalMessage) {
                ErrorCode = errorCode;
                InternalMessage = internalMessage;
            }
            public string ErrorCode { get; }
            public string InternalMessage { get; }

        }

    }
}

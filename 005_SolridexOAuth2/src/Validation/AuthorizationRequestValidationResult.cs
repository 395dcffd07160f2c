/*
 * Result hierarchy for authorization-request validation, read by matching on the nested type.
 * Success carries client and validated data, CallbackWithError carries a redirect plus error code
 * and description to send back, and FatalError carries only a description.
 */
using System;
using Solridex.OAuth2.Flows;
using Solridex.Core;

namespace Solridex.OAuth2.Validation {
    public abstract class AuthorizationRequestValidationResult<TClientData, TData> {

        protected AuthorizationRequestValidationResult() { }

        public class Success : AuthorizationRequestValidationResult<TClientData, TData> {

            public TClientData ClientData { get; }
            public TData Data { get; }

            public Success(TClientData clientData, TData data) {
                this.ClientData = clientData;
                this.Data = data;
            }

        }

        /// <summary>
        /// Used once a registered redirect has been matched, so the error can go to that redirect.
        /// </summary>
        public sealed class CallbackWithError : AuthorizationRequestValidationResult<TClientData, TData> {

            public Uri Redirect { get; set; }
            public string ErrorCode { get; set; }
            public string ErrorDescription { get; set; }

        }

        /// <summary>
        /// Used when no usable redirect is known, so nothing is sent back.
        /// </summary>
        public sealed class FatalError : AuthorizationRequestValidationResult<TClientData, TData> {
            public string ErrorDescription { get; set; }
        }
    }
}

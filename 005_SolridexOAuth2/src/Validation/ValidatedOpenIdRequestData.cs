/*
 * Same shape as ValidatedOAuth2RequestData for OpenID requests: a holder for a redirect URI,
 * allowed scopes and PKCE challenge values.
 */
using System;
using System.Collections.Generic;

namespace Solridex.OAuth2.Validation
{
    public class ValidatedOpenIdRequestData
    {
        /// <summary>
        /// Stores the arguments unchecked; the scope list is held by reference, not copied.
        /// </summary>
        public ValidatedOpenIdRequestData(Uri redirect, List<string> validScopes, string codeChallengeMethod,
            string codeChallenge)
        {
            Redirect = redirect;
            ValidScopes = validScopes;
            CodeChallengeMethod = codeChallengeMethod;
            CodeChallenge = codeChallenge;
        }

        public Uri Redirect { get; }

        public List<string> ValidScopes { get; }

        public string CodeChallengeMethod { get; }

        public string CodeChallenge { get; }
    }
}

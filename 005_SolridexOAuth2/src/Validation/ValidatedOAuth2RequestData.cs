/*
 * Groups a redirect URI, allowed scopes and PKCE challenge values into one object whose properties
 * cannot be reassigned.
 */
using System;
using System.Collections.Generic;

namespace Solridex.OAuth2.Validation
{
    public class ValidatedOAuth2RequestData
    {
        /// <summary>
        /// Stores the arguments unchecked; ValidScopes keeps the caller's list reference, so later
        /// edits to that list show through.
        /// </summary>
        public ValidatedOAuth2RequestData(Uri redirect, List<string> validScopes, string codeChallengeMethod,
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

/*
 * Validates an OpenID id_token in stages. It parses the JWT to read its key id, asks the callback
 * for the matching public key, audience, issuer and nonce, and runs the handler's signature,
 * lifetime and replay checks. It then compares nonces itself. Each outcome becomes a Success
 * holding the validated token or a Failure with a reason; exceptions inside the method are turned
 * into Failure.
 */
using System;
using System.Security.Claims;
using System.Security.Principal;

using Microsoft.IdentityModel.Tokens;

using System.IdentityModel.Tokens.Jwt;
using System.Threading.Tasks;

namespace Solridex.OAuth2.Validation {

  /// <summary>
  /// Callers tell the outcome apart by matching on Success or Failure.
  /// </summary>
  public abstract class OpenIdTokenValidationResult {

    public sealed class Success : OpenIdTokenValidationResult {
      public JwtSecurityToken JwtSecurityToken { get; set; }
    }

    public sealed class Failure : OpenIdTokenValidationResult {
      public Failure(string reason) {
        this.Reason = reason;
      }
      public string Reason { get; }
    }

  }

  public static class OpenIdTokenValidator {

    #region Static Stuff

    /// <summary>
    /// One handler, built in the static constructor, is shared by every call.
    /// </summary>
    private static JwtSecurityTokenHandler privateJWSTokenHandler;

    static OpenIdTokenValidator() {
      privateJWSTokenHandler = new JwtSecurityTokenHandler();
    }

    #endregion

    public static async Task<OpenIdTokenValidationResult> ValidateAsync(OpenId.IOpenIdAccessToken token, IOpenIdTokenValidatorCallback callback) {

      try {

        /* Attempt to read the JWT  */
        string idToken = token.IdToken;
        JwtSecurityToken jwtSecurityToken;

        try {
          // Parsing only; nothing is trusted yet, and the header is read solely for its kid.
          jwtSecurityToken = privateJWSTokenHandler.ReadJwtToken(idToken);
        } catch (Exception ex) {

          return new OpenIdTokenValidationResult.Failure("Unable to parse id_token into " + nameof(JwtSecurityToken) + ": " + ex);
        }

        /* Retrieve kid from the header and fetch the actual public key to do validation with */
        string publicSigningKeyId = jwtSecurityToken.Header.Kid;
        // An empty kid is passed to the callback as null, so both cases look the same to it.
        if(publicSigningKeyId == string.Empty) {
          publicSigningKeyId = null;
        }

        SecurityKey securityKey = await callback.GetPublicSigningKeyAsync(publicSigningKeyId);
        if (securityKey == null) {
          return new OpenIdTokenValidationResult.Failure("Callback did not return a public signing key.");
        }

        /* Load the callback settings */

        string audience = callback.GetAudience();
        // A null audience or issuer turns off that particular check below rather than failing it.
        string issuer = callback.GetIssuer();
        string expectedNonce = callback.GetNonce();

        /* Construct validation parameters */
        var validationParameters = new TokenValidationParameters() {

          RequireSignedTokens = true,

          /* Audience - only if non-null */
          ValidateAudience = (audience != null),
          ValidAudience = audience,

          /* Issuer */
          ValidateIssuer = (issuer != null),
          ValidIssuer = issuer,

          /* Set by the callback */
          ValidateIssuerSigningKey = true,
          IssuerSigningKey = securityKey,

          /* Always enabled for OpenID tokens */
          ValidateTokenReplay = true,
          ValidateLifetime = true

        };

        /* Validate */
        ClaimsPrincipal user;
        SecurityToken securityToken;

        try {

          // ValidateToken throws when any enabled check fails, and the exception text becomes the
          // Failure reason.
          user = privateJWSTokenHandler.ValidateToken(idToken, validationParameters, out securityToken);
        } catch (Exception ex) {

          return new OpenIdTokenValidationResult.Failure("Built-in validation failed: " + ex);
        }

        /* Check for nonce */
        if (!(securityToken is JwtSecurityToken nonceSecurityToken)) {
          return new OpenIdTokenValidationResult.Failure("Token validation produced an unexpected token type: " + securityToken.GetType().FullName + ".");
        }

        string maybeNonce = nonceSecurityToken.Payload.Nonce;
        // An empty nonce claim is treated the same as a missing one.
        if (maybeNonce == null || string.IsNullOrEmpty(maybeNonce)) {
          maybeNonce = null;
        }

        // If a nonce is expected, the token must carry an ordinally equal one ("abc" vs "ABC"
        // fails). If none is expected, the token must carry none, so a token nonce with a null
        // expected value fails.
        if (!string.IsNullOrEmpty(expectedNonce)) {

          if (maybeNonce == null) {
            return new OpenIdTokenValidationResult.Failure("Token did not contain a nonce claim.");
          } else if (!string.Equals(expectedNonce, maybeNonce, StringComparison.Ordinal)) {
            return new OpenIdTokenValidationResult.Failure("Nonce did not match.");
          }

        } else if (maybeNonce != null) {
          return new OpenIdTokenValidationResult.Failure("Token contained a nonce claim, but the expected nonce was not provided.");
        }

        /* All is good */
        return new OpenIdTokenValidationResult.Success() {
          JwtSecurityToken = nonceSecurityToken
        };

      } catch (Exception ex) {

        // Catches failures outside the inner try blocks, such as a null token or a callback that
        // throws.
        return new OpenIdTokenValidationResult.Failure("Exception during validation: " + ex);

      }

    }

  }

}

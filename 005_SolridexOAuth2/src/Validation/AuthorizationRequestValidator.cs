using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Solridex.Core;
using Solridex.OAuth2.CodeChallenges;
using Solridex.OAuth2.Errors;
using Solridex.OAuth2.Flows;
using Solridex.OAuth2.OpenId;

namespace Solridex.OAuth2.Validation {

  /// <summary>
  /// Validates authorization code flow requests. Checks run in a fixed order: client, redirect,
  /// response_type, scopes, then code challenge.
  /// </summary>
  public static class AuthorizationRequestValidator {

    public static async Task<AuthorizationRequestValidationResult<TClientData, ValidatedOAuth2RequestData>> OAuth2Async<TRequest, TClientData>(
      TRequest request,
      IAuthorizationRequestValidatorCallback<TClientData> callback
    ) where TRequest : ICodeFlowAuthorizationRequest where TClientData : IAuthorizationRequestClientData {
      if (request == null) {
        throw new ArgumentNullException(nameof(request));
      }
      if (callback == null) {
        throw new ArgumentNullException(nameof(callback));
      }

      var requestClientId = request.ClientId;

      var maybeClientData = await callback.GetClientAsync(requestClientId);
      // The pattern match also rejects client data of another runtime type than TClientData,
      // treating it like a missing client.
      if (maybeClientData == null || !(maybeClientData is TClientData clientData)) {
        return new AuthorizationRequestValidationResult<TClientData, ValidatedOAuth2RequestData>.FatalError {
          ErrorDescription = "Callback did not provide client data for client_id: " + (requestClientId ?? "(none)")
        };
      }

      /* if there's a mismatch between the clients and the one retrieved from the callback this is a fatal error */
      if (!(clientData.ClientId is string maybeClientId)) {
        return new AuthorizationRequestValidationResult<TClientData, ValidatedOAuth2RequestData>.FatalError {
          ErrorDescription = "Callback did not provide client_id for client"
        };
      } else if (requestClientId != null && !string.Equals(requestClientId, maybeClientId)) {
        return new AuthorizationRequestValidationResult<TClientData, ValidatedOAuth2RequestData>.FatalError {
          ErrorDescription = "Client id from the token request does not match the returned value"
        };
      }

      /* test callback redirect */
      var maybeRedirectUri = request.RedirectUri;
      if (maybeRedirectUri == null) {
        return new AuthorizationRequestValidationResult<TClientData, ValidatedOAuth2RequestData>.FatalError {
          ErrorDescription = "Redirect url was not provided with the request"
        };
      }

      /**
       * We validate the redirect string by fetching the client's redirect urls from
       * the callback and then comparing it in string format to the provided redirect value.
       *  
       * Why not do the same as we do for the scopes and perform an intersection between the
       * client's redirects and the request? Or simply compare these as objects/URI? 
       * 
       * Because seemingly innocent changes to the redirect such as query ordering
       * will fail the validation!
       *
       * Consider:
       * Client Redirect: "http://localhost:8000/authDone?p1=1&p2=2"        (the-client)
       * Request Redirect: "http://localhost:8000/authDone?p2=2&p1=1"       (the-request)
       *
       * In this example the two Uris / strings are very clearly seen as being the same but
       * different queries! If we'd allow any form of bending of the redirect value, e.g. as
       * some frameworks chooses to do. Then someone could exploit this to inject parameters
       * that the-request doesn't support!
       *
       * To be on the save side therefore we only allow an exact match in string form. Meaning,
       * when given a list of client redirects we use Linq.FirstOrDefault to extract the one that is
       * an exact string string match to the one provided by the request. If there's no match,
       * null is returned and thus we have an unregistered redirect url.
       */
      var clientDataRedirects = clientData.Redirects;
      // Checked before the request redirect is compared, so a client without redirects always
      // yields a FatalError rather than a callback error.
      if (clientDataRedirects == null || clientDataRedirects.Count == 0) {
        return new AuthorizationRequestValidationResult<TClientData, ValidatedOAuth2RequestData>.FatalError {
          ErrorDescription = "Client does not have any registered redirects"
        };
      }

      var redirectURLString = maybeRedirectUri.ToString();
      // Ordinal comparison of the string forms means "?p1=1&p2=2" and "?p2=2&p1=1" are different
      // redirects; only an exact registered value matches.
      var foundRedirect = clientDataRedirects.FirstOrDefault(i => string.Equals(i.ToString(), redirectURLString, StringComparison.Ordinal));
      if (foundRedirect == null) {

        return new AuthorizationRequestValidationResult<TClientData, ValidatedOAuth2RequestData>.FatalError {
          ErrorDescription = $"Unregistered redirect endpoint: {maybeRedirectUri}"
        };
      }

      /* 
       * All good so far, any errors after this point will be sent over redirect uri. 
       * Set the redirect to be the found instance.
       */

      /* Check the response_type value */
      if (request.ResponseType == null) {
        return new AuthorizationRequestValidationResult<TClientData, ValidatedOAuth2RequestData>.CallbackWithError {
          Redirect = foundRedirect,
          ErrorCode = "invalid_request",
          ErrorDescription = "Request missing response_type parameter"
        };
      }

      /* Test scopes. Note: Scopes are not optional in the request as per RFC 6749 sec 3.3 */
      var maybeRequestScopes = request.Scopes;
      if (maybeRequestScopes == null || maybeRequestScopes.Count == 0) {
        return new AuthorizationRequestValidationResult<TClientData, ValidatedOAuth2RequestData>.CallbackWithError {
          Redirect = foundRedirect,
          ErrorCode = "invalid_request",
          ErrorDescription = "The requested scope is invalid, unknown, or malformed."
        };
      }

      // Missing client scopes is a configuration problem on the server side, hence FatalError even
      // though the redirect is already known.
      var maybeClientDataScopes = clientData.Scopes;
      if (maybeClientDataScopes == null || maybeClientDataScopes.Count == 0) {
        return new AuthorizationRequestValidationResult<TClientData, ValidatedOAuth2RequestData>.FatalError {
          ErrorDescription = "Client does not have any registered scopes"
        };
      }

      /* See what scopes we can pass */
      var commonScopes = maybeClientDataScopes.Intersect(maybeRequestScopes).ToList();
      if (commonScopes.Count == 0) {
        var message =
            "None of the requested scopes are available: " +
            ((IInjection<List<string>, string>)SpaceDelimitedStringInjection.Instance).Apply(maybeRequestScopes) + '\n' +
            "Permitted scopes: " +
            ((IInjection<List<string>, string>)SpaceDelimitedStringInjection.Instance).Apply(maybeClientDataScopes);

        return new AuthorizationRequestValidationResult<TClientData, ValidatedOAuth2RequestData>.CallbackWithError {
          Redirect = foundRedirect,
          ErrorCode = "invalid_scope",
          ErrorDescription = message
        };
      }

      /* Make sure the client is either authenticated or confidential, otherwise it will have to provide PKCE extension data */
      string maybeCodeChallengeMethod = request.CodeChallengeMethod;
      string maybeCodeChallenge = request.CodeChallenge;
      // The code challenge is required for clients that are neither authenticated nor
      // confidential; any client that sends a challenge anyway is also checked. && binds tighter
      // than ||.
      if (!clientData.IsAuthenticated && !clientData.IsConfidential || !string.IsNullOrEmpty(maybeCodeChallenge)) {

        /* Get the permitted methods or default to SHA256 */
        var maybeCodeChallengeMethods = clientData.CodeChallengeMethods ?? new List<string>(new[] { "S256" });

        /* Test for the code challenge, we must have one */
        if (maybeCodeChallenge == null) {
          return new AuthorizationRequestValidationResult<TClientData, ValidatedOAuth2RequestData>.CallbackWithError {
            Redirect = foundRedirect,
            ErrorCode = "invalid_request",
            ErrorDescription = "Code Challenge is missing"
          };
        }

        /* Resolve the code challenge method */
        if (!(CodeChallengeFactory.CreateCodeChallengeGenerator(maybeCodeChallengeMethod) is ICodeChallengeGenerator codeChallengeGenerator)) {
          return new AuthorizationRequestValidationResult<TClientData, ValidatedOAuth2RequestData>.CallbackWithError {
            Redirect = foundRedirect,
            ErrorCode = "invalid_request",
            ErrorDescription = "Code Challenge method is invalid: " + (maybeCodeChallengeMethod ?? "(empty)")
          };
        }

        /* Since the code challenge method might have been null, set it to the actual one from the code challenge generator */
        maybeCodeChallengeMethod = codeChallengeGenerator.CodeChallengeMethod;

        /* Make sure the code challenge method is permitted */
        if (!maybeCodeChallengeMethods.Contains(maybeCodeChallengeMethod)) {
          return new AuthorizationRequestValidationResult<TClientData, ValidatedOAuth2RequestData>.CallbackWithError {
            Redirect = foundRedirect,
            ErrorCode = "invalid_request",
            ErrorDescription = "Code Challenge method is not permitted: " + maybeCodeChallengeMethod
          };
        }

      } else {
        /* Make sure the code challenge data is cleared */
        maybeCodeChallenge = null;
        maybeCodeChallengeMethod = null;
      }

      /* Build response */
      var successData = new ValidatedOAuth2RequestData(foundRedirect, commonScopes, maybeCodeChallengeMethod, maybeCodeChallenge);
      return new AuthorizationRequestValidationResult<TClientData, ValidatedOAuth2RequestData>.Success(clientData, successData);

    }

    /// <summary>
    /// OpenID Connect validation: runs the OAuth2 checks first and then requires the openid scope.
    /// </summary>
    public static async Task<AuthorizationRequestValidationResult<TClientData, ValidatedOpenIdRequestData>> OpenIdAsync<TRequest, TClientData>(
      TRequest request,
      IAuthorizationRequestValidatorCallback<TClientData> callback
    ) where TRequest : IOpenIdCodeFlowAuthorizationRequest where TClientData : IAuthorizationRequestClientData {

      /* OpenId builds directly upon OAuth2 */
      var maybeOAuth2 = await OAuth2Async(request, callback);
      if (maybeOAuth2 == null) {
        throw new InvalidOperationException("Null return from AuthorizationRequestValidator.OAuth2");
      }

      TClientData clientData;
      ValidatedOAuth2RequestData data;
      // Each OAuth2 outcome is carried over to the OpenID result type; a new subclass of the
      // result would hit the default branch and throw.
      switch (maybeOAuth2) {
        case AuthorizationRequestValidationResult<TClientData, ValidatedOAuth2RequestData>.Success v1: {
            data = v1.Data;
            clientData = v1.ClientData;
            break;
          }
        case AuthorizationRequestValidationResult<TClientData, ValidatedOAuth2RequestData>.CallbackWithError v1: {
            return new AuthorizationRequestValidationResult<TClientData, ValidatedOpenIdRequestData>.CallbackWithError {
              Redirect = v1.Redirect,
              ErrorCode = v1.ErrorCode,
              ErrorDescription = v1.ErrorDescription
            };
          }
        case AuthorizationRequestValidationResult<TClientData, ValidatedOAuth2RequestData>.FatalError v1: {
            return new AuthorizationRequestValidationResult<TClientData, ValidatedOpenIdRequestData>.FatalError {
              ErrorDescription = v1.ErrorDescription
            };
          }
        default: {
            throw new InvalidOperationException("Unexpected type from AuthorizationRequestValidator.OAuth2: " + maybeOAuth2.GetType().FullName);
          }
      }

      // The scope test uses the granted scopes, so openid must be both requested and registered
      // for the client.
      if (!data.ValidScopes.Contains("openid")) {
        return new AuthorizationRequestValidationResult<TClientData, ValidatedOpenIdRequestData>.CallbackWithError {
          Redirect = data.Redirect,
          ErrorCode = Errors.OpenIdAuthorizationError.InvalidScope.GetErrorCode(),
          ErrorDescription = "Must include openid scope"
        };
      }

      var successData = new ValidatedOpenIdRequestData(data.Redirect, data.ValidScopes, data.CodeChallengeMethod, data.CodeChallenge);
      return new AuthorizationRequestValidationResult<TClientData, ValidatedOpenIdRequestData>.Success(clientData, successData);
    }
  }
}

// Stand-in for the ShadowSync server, which can't be had here: its sign-in. The authorize endpoint
// (a plain sign-in form that redirects back with a code), the token endpoint with the
// authorization_code (PKCE), user_session and refresh_token grants, and the legacy user-name and
// password login. Requests are read and answered through 008's HTTP channels and checked with the
// server flows and validators of 005 and 008; the tokens it issues are what resources check.
using Solridex.Core;
using Solridex.OAuth2;
using Solridex.OAuth2.Errors;
using Solridex.OAuth2.Flows;
using Solridex.OAuth2.Validation;
using Solridex.ShadowSync.Model;
using Solridex.ShadowSync.OAuth2;
using Solridex.ShadowSync.OAuth2.Channels;
using Solridex.ShadowSync.OAuth2.Flows.CodeFlow;
using Solridex.ShadowSync.OAuth2.Flows.RefreshToken;
using Solridex.ShadowSync.OAuth2.Flows.UserSession;
using Solridex.ShadowSync.OAuth2.Serializers;
using Solridex.ShadowSync.OAuth2.Validation.CodeFlow;
using Solridex.ShadowSync.OAuth2.Validation.RefreshToken;
using Solridex.ShadowSync.OAuth2.Validation.UserSession;
using Solridex.Core.Json;
using Microsoft.IdentityModel.Tokens;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Threading.Tasks;
using AuthorizeResult = Solridex.OAuth2.Validation.AuthorizationRequestValidationResult<Solridex.ShadowSync.OAuth2.Validation.CodeFlow.ShadowSyncAuthorizeRequestClientData, Solridex.OAuth2.Validation.ValidatedOAuth2RequestData>;
using RefreshResult = Solridex.OAuth2.Validation.RefreshTokenRequestValidationResult<Solridex.ShadowSync.OAuth2.Validation.RefreshToken.RefreshTokenRequestClientData, Solridex.ShadowSync.OAuth2.Validation.RefreshToken.RefreshTokenRequestRefreshTokenGrantData, Solridex.OAuth2.Validation.RefreshTokenValidatedData>;
using UserSessionResult = Solridex.ShadowSync.OAuth2.Validation.UserSession.UserSessionTokenRequestValidationResult<Solridex.ShadowSync.OAuth2.Validation.UserSession.UserSessionTokenRequestClientData, Solridex.ShadowSync.OAuth2.Validation.UserSession.UserSessionTokenRequestSessionData, Solridex.ShadowSync.OAuth2.Validation.UserSession.UserSessionTokenRequestValidatedData>;
using CodeResult = Solridex.OAuth2.Validation.TokenRequestValidationResult<Solridex.ShadowSync.OAuth2.Validation.CodeFlow.ShadowSyncTokenRequestClientData, Solridex.ShadowSync.OAuth2.Validation.CodeFlow.ShadowSyncCodeGrantData>;

namespace ShadowSyncServer
{
    public partial class Server
    {
        private const string SessionKeyHeaderName = "Solridex-Session";
        private const string SessionScheme = "SolridexSession";

        private enum SignInResult
        {
            Success,
            InvalidCredentials,
            AccountLocked,
            PasswordExpired,
            Forbidden,
        }

        private readonly RandomNumberGenerator randomNumberGenerator = RandomNumberGenerator.Create();
        private readonly Dictionary<string, (string ClientId, ShadowSyncCodeGrantData Grant)> codes = new Dictionary<string, (string, ShadowSyncCodeGrantData)>();
        private readonly Dictionary<string, (UserRecord User, DateTimeOffset Expires)> accessTokens = new Dictionary<string, (UserRecord, DateTimeOffset)>();
        private readonly Dictionary<string, (string ClientId, RefreshTokenRequestRefreshTokenGrantData Grant)> refreshTokens = new Dictionary<string, (string, RefreshTokenRequestRefreshTokenGrantData)>();
        private readonly Dictionary<Guid, UserRecord> sessions = new Dictionary<Guid, UserRecord>();
        private readonly Dictionary<string, DeviceRecord> deviceSessions = new Dictionary<string, DeviceRecord>();

        private void MapOAuthRoutes()
        {
            Map(HttpMethod.Get, "OAuth/authorize", AuthorizeAsync, anonymous: true);
            Map(HttpMethod.Post, "OAuth/authorize", AuthorizeAsync, anonymous: true);
            Map(HttpMethod.Post, "OAuth/token", PostTokenAsync, anonymous: true);
            Map(HttpMethod.Post, "Login", PostLoginAsync, anonymous: true);
        }

        private string NewKey() => randomNumberGenerator.GetRandomString(32, RandomStringRange.Base64URL);

        /// <summary>
        /// The user or device of the request's token: a Bearer access token that has not expired,
        /// or a SolridexSession key of a legacy login or a device. Null when there is none.
        /// </summary>
        private Principal Authenticate(HttpRequestMessage request)
        {
            var authorization = request.Headers.Authorization;
            if (authorization?.Parameter == null)
            {
                return null;
            }

            switch (authorization.Scheme)
            {
                case "Bearer":
                    return accessTokens.TryGetValue(authorization.Parameter, out var token) && token.Expires > DateTimeOffset.Now ? new Principal { User = token.User } : null;
                case SessionScheme:
                    if (Guid.TryParse(authorization.Parameter, out var key) && sessions.TryGetValue(key, out var user))
                    {
                        return new Principal { User = user };
                    }
                    return deviceSessions.TryGetValue(authorization.Parameter, out var device) ? new Principal { Device = device } : null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Checks a user name and password. A locked account stays locked whatever the password;
        /// MaxFailedLogins wrong passwords in a row lock it for LockoutMinutes.
        /// </summary>
        private SignInResult SignIn(string clientCode, string userName, string password, out UserRecord user)
        {
            user = store.Users.FirstOrDefault(i =>
                string.Equals(i.User.UserName, userName, StringComparison.OrdinalIgnoreCase) &&
                (clientCode == null || string.Equals(i.User.ClientCode, clientCode, StringComparison.OrdinalIgnoreCase)));

            if (user == null)
            {
                return SignInResult.InvalidCredentials;
            }
            if (user.LockedUntil > DateTimeOffset.Now)
            {
                return SignInResult.AccountLocked;
            }
            if (user.Password != password)
            {
                if (++user.FailedLogins < store.MaxFailedLogins)
                {
                    return SignInResult.InvalidCredentials;
                }
                user.FailedLogins = 0;
                user.LockedUntil = DateTimeOffset.Now.AddMinutes(store.LockoutMinutes);
                return SignInResult.AccountLocked;
            }

            user.FailedLogins = 0;
            if (user.Settings?.CanDictate == false)
            {
                return SignInResult.Forbidden;
            }
            return user.PasswordExpired ? SignInResult.PasswordExpired : SignInResult.Success;
        }

        /// <summary>
        /// Null when the password keeps the client's password rules, else what it breaks.
        /// </summary>
        private string CheckPassword(UserRecord user, string password)
        {
            var rules = store.PasswordRules;
            if (string.IsNullOrEmpty(password) || password.Length < (rules.MinimumLength ?? 1))
                return $"The password must have at least {rules.MinimumLength ?? 1} characters.";
            if (rules.RequireUpperCase == true && !password.Any(char.IsUpper))
                return "The password must have an upper-case letter.";
            if (rules.RequireLowerCase == true && !password.Any(char.IsLower))
                return "The password must have a lower-case letter.";
            if (rules.RequireNumerical == true && !password.Any(char.IsDigit))
                return "The password must have a digit.";
            if (rules.RequireSpecial == true && password.All(char.IsLetterOrDigit))
                return "The password must have a character that is neither letter nor digit.";
            if (password == user.Password)
                return "The password must differ from the old one.";
            return null;
        }

        /// <summary>
        /// The legacy login: a form with client, username, password (and new_password to replace
        /// the password, expired or not). 200 gives the user's entry and a session key in the Solridex-Session
        /// header; 400 bad credentials, 401 an application that may not sign in (the reason as
        /// text), 403 a user who may not dictate, 409 an expired password (the password rules),
        /// 423 a locked account (the minutes left as text, 0 for no end).
        /// </summary>
        private async Task<HttpResponseMessage> PostLoginAsync(Call call)
        {
            var form = await call.Request.Content.ReadAsFormDataAsync();

            if (!ShadowSyncApplications.Windows.ValidApplications.Contains(form["application"]))
            {
                return Text(HttpStatusCode.Unauthorized, "Invalid Windows application: " + form["application"]);
            }

            var result = SignIn(form["client"], form["username"], form["password"], out var user);
            if ((result == SignInResult.Success || result == SignInResult.PasswordExpired) && form["new_password"] != null && CheckPassword(user, form["new_password"]) == null)
            {
                user.Password = form["new_password"];
                user.PasswordExpired = false;
                result = SignInResult.Success;
            }

            switch (result)
            {
                case SignInResult.Success:
                    var key = Guid.NewGuid();
                    sessions[key] = user;
                    var response = await AtomAsync(UserEntry(user));
                    response.Headers.Add(SessionKeyHeaderName, key.ToString());
                    return response;
                case SignInResult.AccountLocked:
                    var minutes = user.LockedUntil == DateTimeOffset.MaxValue ? 0 : (int)Math.Ceiling((user.LockedUntil.Value - DateTimeOffset.Now).TotalMinutes);
                    return Text((HttpStatusCode)423, minutes.ToString());
                case SignInResult.PasswordExpired:
                    return await AtomAsync(Entry(store.Url("Login"), "Password Complexity Settings", Model(store.PasswordRules, "PasswordComplexitySettings")), HttpStatusCode.Conflict);
                case SignInResult.Forbidden:
                    return Text(HttpStatusCode.Forbidden, "The user may not dictate");
                default:
                    return Text(HttpStatusCode.BadRequest, "The user name or password is incorrect");
            }
        }

        /// <summary>
        /// The browser step of the code flow. GET shows a sign-in form for a valid authorization
        /// request; the form posts back to the same address, and good credentials redirect to
        /// redirect_uri with a code and the state. A request whose client or redirect can't be
        /// trusted gets 400; other faults go back to the redirect as error and error_description.
        /// </summary>
        private async Task<HttpResponseMessage> AuthorizeAsync(Call call)
        {
            var response = new HttpResponseMessage(HttpStatusCode.OK);
            var channel = new HttpMessageChannel(call.Request, response);
            var flow = ServerCodeFlow.CreateAuthorizationFlow();

            var parsed = await flow.GetAuthorizationRequestAsync(await channel.ReceiveAsync());
            if (!(parsed is ChannelRequestResult<ICodeFlowAuthorizationRequest>.Success success))
            {
                return Text(HttpStatusCode.BadRequest, ((ChannelRequestResult<ICodeFlowAuthorizationRequest>.Failure)parsed).Reason);
            }

            var request = success.Request;
            var validation = await AuthorizationRequestValidator.OAuth2Async(request, (IAuthorizationRequestValidatorCallback<ShadowSyncAuthorizeRequestClientData>)new Callbacks(this));
            switch (validation)
            {
                case AuthorizeResult.FatalError fatalError:
                    return Text(HttpStatusCode.BadRequest, fatalError.ErrorDescription);
                case AuthorizeResult.CallbackWithError callbackError:
                    await channel.SendAsync(await flow.GetAuthorizationResponseAsync(new MutableCodeFlowAuthorizationResponse { Endpoint = callbackError.Redirect, State = request.State, Error = callbackError.ErrorCode, ErrorDescription = callbackError.ErrorDescription }));
                    return response;
            }

            var data = ((AuthorizeResult.Success)validation).Data;
            var parameters = success.ExtensionParameters;
            string message = null;
            if (call.Request.Method == HttpMethod.Post)
            {
                switch (SignIn(null, Single(parameters, "username"), Single(parameters, "password"), out var user))
                {
                    case SignInResult.Success:
                        var code = NewKey();
                        codes[code] = (request.ClientId, new ShadowSyncCodeGrantData
                        {
                            OriginalRedirectUri = data.Redirect,
                            ExpirationDate = DateTimeOffset.Now.Add(store.CodeLifetime),
                            CodeChallengeMethod = data.CodeChallengeMethod,
                            CodeChallenge = data.CodeChallenge,
                            Subject = user.User.Id.ToString(),
                            Scopes = data.ValidScopes,
                        });
                        await channel.SendAsync(await flow.GetAuthorizationResponseAsync(new MutableCodeFlowAuthorizationResponse { Endpoint = data.Redirect, Code = code, State = request.State }));
                        return response;
                    case SignInResult.AccountLocked:
                        message = "The account is locked.";
                        break;
                    case SignInResult.PasswordExpired:
                        message = "The password has expired.";
                        break;
                    case SignInResult.Forbidden:
                        message = "The user may not dictate.";
                        break;
                    default:
                        message = "The user name or password is incorrect.";
                        break;
                }
            }

            // The client sends the hint as base64url(user name)|base64url(client); the box shows the
            // user name.
            var loginHint = Single(parameters, "login_hint");
            var userName = loginHint != null ? Base64UrlEncoder.Decode(loginHint.Split('|')[0]) : Single(parameters, "username");
            var html =
                "<!DOCTYPE html><html><head><title>Sign in</title></head><body>" +
                (message == null ? "" : "<p>" + WebUtility.HtmlEncode(message) + "</p>") +
                "<form method=\"post\" action=\"" + WebUtility.HtmlEncode(call.Request.RequestUri.ToString()) + "\">" +
                "<label>User name <input name=\"username\" value=\"" + WebUtility.HtmlEncode(userName) + "\"></label>" +
                "<label>Password <input type=\"password\" name=\"password\"></label>" +
                "<button type=\"submit\">Sign in</button></form></body></html>";
            response.Content = new StringContent(html, System.Text.Encoding.UTF8, "text/html");
            return response;
        }

        /// <summary>
        /// The token endpoint. Every reply is the token JSON; a refused request gets 400 with its
        /// error and error_description.
        /// </summary>
        private async Task<HttpResponseMessage> PostTokenAsync(Call call)
        {
            var response = new HttpResponseMessage(HttpStatusCode.OK);
            var channel = new HttpMessageTokenChannel(call.Request, response);
            var channelRequest = await channel.ReceiveAsync();

            ShadowSyncAccessToken token;
            switch (Single(channelRequest.Form, "grant_type"))
            {
                case GrantTypes.AuthorizationCode:
                    token = await CodeGrantAsync(channelRequest);
                    break;
                case ShadowSyncGrantTypes.UserSession:
                    token = await UserSessionGrantAsync(channelRequest);
                    break;
                case GrantTypes.RefreshToken:
                    token = await RefreshTokenGrantAsync(channelRequest);
                    break;
                default:
                    token = TokenError(OAuthTokenError.UnsupportedGrantType.GetErrorCode(), OAuthTokenError.UnsupportedGrantType.GetDescription());
                    break;
            }

            if (token.Error != null)
            {
                response.StatusCode = HttpStatusCode.BadRequest;
            }
            await channel.SendAsync(new BackChannelResponse.Success(await new ShadowSyncAccessTokenSerializer().SerializeDocumentStringAsync(token)));
            return response;
        }

        private async Task<ShadowSyncAccessToken> CodeGrantAsync(ITokenChannelRequest channelRequest)
        {
            var parsed = await ServerCodeFlow.CreateAuthorizationFlow().GetTokenRequestAsync(channelRequest);
            if (!(parsed is ChannelRequestResult<ICodeFlowAccessTokenRequest>.Success success))
            {
                return TokenError(OAuthTokenError.InvalidRequest.GetErrorCode(), ((ChannelRequestResult<ICodeFlowAccessTokenRequest>.Failure)parsed).Reason);
            }

            var r = success.Request;
            var p = success.ExtensionParameters;
            var request = new ShadowSyncCodeFlowTokenRequest
            {
                Endpoint = r.Endpoint,
                ClientId = r.ClientId,
                ClientSecret = r.ClientSecret,
                RedirectUri = r.RedirectUri,
                Code = r.Code,
                CodeVerifier = r.CodeVerifier,
                Platform = Single(p, "platform"),
                Application = Single(p, "application"),
                ApplicationVersion = Single(p, "application_version"),
                Workstation = Single(p, "workstation"),
                WorkstationParameters = Single(p, "workstation_parameters"),
            };

            switch (await ShadowSyncCodeFlowTokenRequestValidator.ValidateCodeGrantAsync(request, new Callbacks(this)))
            {
                case CodeResult.Success valid:
                    codes.Remove(request.Code);
                    return Issue(store.FindUser(new Uri(valid.GrantData.Subject)), valid.GrantData.Scopes, request.ClientId);
                case CodeResult.Error error:
                    return TokenError(error.ErrorCode, error.InternalMessage);
                default:
                    return TokenError(OAuthTokenError.InvalidRequest.GetErrorCode(), "Unknown validation result");
            }
        }

        private async Task<ShadowSyncAccessToken> UserSessionGrantAsync(ITokenChannelRequest channelRequest)
        {
            var parsed = await ServerUserSessionFlow.Create().GetTokenRequestAsync(channelRequest);
            if (!(parsed is ChannelRequestResult<IUserSessionAccessTokenRequest>.Success success))
            {
                return TokenError(OAuthTokenError.InvalidRequest.GetErrorCode(), ((ChannelRequestResult<IUserSessionAccessTokenRequest>.Failure)parsed).Reason);
            }

            var callback = (IUserSessionTokenRequestValidatorCallback<UserSessionTokenRequestClientData, UserSessionTokenRequestSessionData>)new Callbacks(this);
            switch (await UserSessionTokenRequestValidator.ValidateTokenRequestAsync(success.Request, callback))
            {
                case UserSessionResult.Success valid:
                    return Issue(sessions[valid.SessionData.SessionKey], valid.ValidatedData.ValidScopes, valid.ClientData.ClientId);
                case UserSessionResult.Error error:
                    return TokenError(error.ErrorCode, error.InternalMessage);
                default:
                    return TokenError(OAuthTokenError.InvalidRequest.GetErrorCode(), "Unknown validation result");
            }
        }

        private async Task<ShadowSyncAccessToken> RefreshTokenGrantAsync(ITokenChannelRequest channelRequest)
        {
            var parsed = await ShadowSyncServerRefreshTokenFlow.Create().GetTokenRequestAsync(channelRequest);
            if (!(parsed is ChannelRequestResult<ShadowSyncRefreshTokenFlowTokenRequest>.Success success))
            {
                return TokenError(OAuthTokenError.InvalidRequest.GetErrorCode(), ((ChannelRequestResult<ShadowSyncRefreshTokenFlowTokenRequest>.Failure)parsed).Reason);
            }

            switch (await RefreshTokenRequestValidator.ValidateRefreshTokenGrantAsync(success.Request, new Callbacks(this)))
            {
                case RefreshResult.Success valid:
                    refreshTokens.Remove(success.Request.RefreshToken);
                    return Issue(store.FindUser(new Uri(valid.RefreshTokenGrantData.Subject)), valid.Data.ValidScopes, valid.ClientData.ClientId);
                case RefreshResult.Error error:
                    return TokenError(error.ErrorCode, error.InternalMessage);
                default:
                    return TokenError(OAuthTokenError.InvalidRequest.GetErrorCode(), "Unknown validation result");
            }
        }

        /// <summary>
        /// A new access token for the user, with a refresh token that gives the same scopes.
        /// </summary>
        private ShadowSyncAccessToken Issue(UserRecord user, List<string> scopes, string clientId)
        {
            var token = new ShadowSyncAccessToken
            {
                TokenType = "Bearer",
                AccessToken = NewKey(),
                ExpiresIn = (int)store.AccessTokenLifetime.TotalSeconds,
                RefreshToken = NewKey(),
                Scopes = scopes,
                UserEndpoint = user.User.Id,
            };

            accessTokens[token.AccessToken] = (user, DateTimeOffset.Now.Add(store.AccessTokenLifetime));
            refreshTokens[token.RefreshToken] = (clientId, new RefreshTokenRequestRefreshTokenGrantData
            {
                RefreshToken = token.RefreshToken,
                ExpirationDate = DateTimeOffset.Now.Add(store.RefreshTokenLifetime),
                Subject = user.User.Id.ToString(),
                Scopes = scopes,
            });
            return token;
        }

        private static ShadowSyncAccessToken TokenError(string error, string description) => new ShadowSyncAccessToken { Error = error, ErrorDescription = description };

        private static string Single(ChannelParameters parameters, string key) => parameters != null && parameters.TryGetValue(key, out var values) ? values.FirstOrDefault() : null;

        /// <summary>
        /// What the validators look up: the registered OAuth clients, issued codes, legacy sessions
        /// and refresh tokens.
        /// </summary>
        private class Callbacks :
            IAuthorizationRequestValidatorCallback<ShadowSyncAuthorizeRequestClientData>,
            ICodeGrantTokenRequestValidatorCallback<ShadowSyncTokenRequestClientData, ShadowSyncCodeGrantData>,
            IUserSessionTokenRequestValidatorCallback<UserSessionTokenRequestClientData, UserSessionTokenRequestSessionData>,
            IRefreshTokenRequestValidatorCallback<RefreshTokenRequestClientData, RefreshTokenRequestRefreshTokenGrantData>
        {
            private readonly Server server;

            public Callbacks(Server server)
            {
                this.server = server;
            }

            private ShadowSyncAuthorizeRequestClientData Find(string clientId) => server.store.OAuthClients.FirstOrDefault(i => i.ClientId == clientId);

            Task<ShadowSyncAuthorizeRequestClientData> IAuthorizationRequestValidatorCallback<ShadowSyncAuthorizeRequestClientData>.GetClientAsync(string clientId)
            {
                return Task.FromResult(Find(clientId));
            }

            Task<ShadowSyncTokenRequestClientData> ICodeGrantTokenRequestValidatorCallback<ShadowSyncTokenRequestClientData, ShadowSyncCodeGrantData>.GetClientAsync(string clientId)
            {
                var client = Find(clientId);
                return Task.FromResult(client == null ? null : new ShadowSyncTokenRequestClientData { ClientId = client.ClientId });
            }

            Task<ShadowSyncCodeGrantData> ICodeGrantTokenRequestValidatorCallback<ShadowSyncTokenRequestClientData, ShadowSyncCodeGrantData>.GetCodeGrantAsync(ShadowSyncTokenRequestClientData clientData, Uri redirectUri, string code)
            {
                return Task.FromResult(server.codes.TryGetValue(code, out var grant) && grant.ClientId == clientData.ClientId ? grant.Grant : null);
            }

            Task<UserSessionTokenRequestClientData> IUserSessionTokenRequestValidatorCallback<UserSessionTokenRequestClientData, UserSessionTokenRequestSessionData>.GetClientAsync(string clientId)
            {
                var client = Find(clientId);
                return Task.FromResult(client == null ? null : new UserSessionTokenRequestClientData { ClientId = client.ClientId, Scopes = client.Scopes });
            }

            /// <summary>
            /// The session of a "SolridexSession key" authorization string.
            /// </summary>
            Task<UserSessionTokenRequestSessionData> IUserSessionTokenRequestValidatorCallback<UserSessionTokenRequestClientData, UserSessionTokenRequestSessionData>.GetSessionAsync(string authorizationString)
            {
                UserSessionTokenRequestSessionData session = null;
                if (AuthenticationHeaderValue.TryParse(authorizationString, out var authorization) &&
                    authorization.Scheme == SessionScheme &&
                    Guid.TryParse(authorization.Parameter, out var key) &&
                    server.sessions.TryGetValue(key, out var user))
                {
                    session = new UserSessionTokenRequestSessionData { SessionKey = key, UserId = server.store.Users.IndexOf(user) + 1 };
                }
                return Task.FromResult(session);
            }

            Task<RefreshTokenRequestClientData> IRefreshTokenRequestValidatorCallback<RefreshTokenRequestClientData, RefreshTokenRequestRefreshTokenGrantData>.GetClientAsync(string clientId)
            {
                var client = Find(clientId);
                return Task.FromResult(client == null ? null : new RefreshTokenRequestClientData { ClientId = client.ClientId, Scopes = client.Scopes });
            }

            Task<RefreshTokenRequestRefreshTokenGrantData> IRefreshTokenRequestValidatorCallback<RefreshTokenRequestClientData, RefreshTokenRequestRefreshTokenGrantData>.GetRefreshTokenGrantAsync(RefreshTokenRequestClientData clientData, string refreshToken)
            {
                return Task.FromResult(server.refreshTokens.TryGetValue(refreshToken, out var grant) && grant.ClientId == clientData.ClientId ? grant.Grant : null);
            }
        }
    }
}

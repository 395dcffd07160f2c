/*
 * Performs the user login against the service: the credentials and client details go out as a
 * URL-encoded form, and the numeric status of the reply decides between returning a
 * SolridexUserSessionToken and throwing a LoginException of a matching kind. Only a 200 reply that
 * carries the session header yields a token; every other path, including a 200 without that
 * header, throws.
 */
using Solridex.InSync.ServiceProxy.Data;
using Solridex.InSync.ServiceProxy.Extensions;
using Solridex.ShadowSync.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security;
using System.Threading;
using System.Threading.Tasks;

namespace Solridex.InSync.ServiceProxy
{
    public partial class ServiceProxy
    {
        /// <summary>
        /// The legacy login with client, user name and password (and a new password when it is to
        /// be changed), posted as a form to the service root's "Login" link. On 200 the reply is
        /// the user's Atom entry and its session key comes in the Solridex-Session header. A
        /// refusal throws LoginException: 400 InvalidCredentials, 401 Unauthorized (the reply text
        /// as TextResponse), 403 Forbidden, 409 PasswordExpired (the reply entry holding the
        /// password rules), 423 AccountLocked (the reply text the minutes locked, 0 for no end),
        /// any other status Failure.
        /// </summary>
        public async Task<SolridexUserSessionToken> LoginAsync(
            string clientName,
            string userName,
            SecureString password,
            SecureString newPassword,
            string applicationName,
            string applicationVersion,
            string workstationName,
            CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "{0}, Client: {1}, User: {2}", nameof(LoginAsync), clientName, userName);
            // There is no catch here: LoginException, HttpRequestException and cancellation all
            // reach the caller, and the finally block only writes the Stop trace.
            try
            {
                // The SecureString passwords are turned into plain strings through
                // NetworkCredential.Password, because FormUrlEncodedContent takes string values.
                var form = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("client", clientName),
                    new KeyValuePair<string, string>("username", userName),
                    new KeyValuePair<string, string>("password", new NetworkCredential(string.Empty, password).Password),
                    new KeyValuePair<string, string>("application", applicationName),
                    new KeyValuePair<string, string>("application_version", applicationVersion),
                    new KeyValuePair<string, string>("workstation", workstationName),
                };

                // new_password is added only when a new password is given, so a null newPassword
                // sends a plain login without that field.
                if (newPassword != null)
                {
                    form.Add(new KeyValuePair<string, string>("new_password", new NetworkCredential(string.Empty, newPassword).Password));
                }

                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, this.loginURL))
                {
                    request.Content = new FormUrlEncodedContent(form);

                    using (HttpResponseMessage response = await this.sharedHttpClient.SendAsync(request, cancellationToken))
                    {
                        // The status is compared as an int, so each case is a plain HTTP number,
                        // and any status not listed, e.g. 500, falls to default.
                        switch ((int)response.StatusCode)
                        {
                            case 200:
                                {
                                    var entry = await response.Content.GetAtomEntryAsync();

                                    // As in GetDeviceAsync, only the first header value is used; a
                                    // 200 reply without the header throws Failure instead of
                                    // returning a token with a null key.
                                    string sessionKey = response.Headers.TryGetValues(SessionKeyHeaderName, out var values) ? values.FirstOrDefault() : null;
                                    if (sessionKey == null)
                                    {
                                        throw new LoginException(LoginExceptionType.Failure);
                                    }

                                    // The token pairs the session key with the id of the user's
                                    // entry taken from the reply body.
                                    return new SolridexUserSessionToken(sessionKey, entry.Id);
                                }
                            case 400:
                                throw new LoginException(LoginExceptionType.InvalidCredentials);
                            case 401:
                                throw new LoginException(LoginExceptionType.Unauthorized)
                                {
                                    TextResponse = await response.Content.ReadAsStringAsync(),
                                };
                            case 403:
                                throw new LoginException(LoginExceptionType.Forbidden);
                            case 409:
                                // The 409 reply body is read as an Atom entry whose content
                                // deserializes to PasswordComplexitySettings, so the caller
                                // receives the password rules together with the error.
                                throw new LoginException(LoginExceptionType.PasswordExpired)
                                {
                                    PasswordComplexitySettings = await response.Content.GetAtomContentAsync<PasswordComplexitySettings>(),
                                };
                            case 423:
                                // A body that does not parse as an integer leaves minutesLocked at
                                // 0; for example "15" gives 15, while empty text gives 0, the same
                                // value as a lock with no end.
                                int.TryParse(await response.Content.ReadAsStringAsync(), out int minutesLocked);
                                throw new LoginException(LoginExceptionType.AccountLocked)
                                {
                                    MinutesLocked = minutesLocked,
                                };
                            default:
                                // Statuses not listed keep the reply text in TextResponse, as 401
                                // does, while 400 and 403 carry no text.
                                throw new LoginException(LoginExceptionType.Failure)
                                {
                                    TextResponse = await response.Content.ReadAsStringAsync(),
                                };
                        }
                    }
                }
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }
    }
}

/*
 * Signs a user in through either an OAuth browser login or a stored refresh token, and checks new
 * passwords against client complexity rules. Both login methods follow the same sequence: get a
 * session token from serviceProxy, load the user session from it, look up the workstation device,
 * save the login to disk through cacheManagement, and return fresh credentials. Outcomes inside
 * each try block come back as an AuthenticationResult (Success, Failure, or Canceled on the OAuth
 * path) rather than as exceptions. ValidatePassword is static and gathers every broken rule into
 * one message, while EncodeToBase64URL builds the name hint sent with the OAuth login.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Solridex.Core;
using Solridex.InSync.Common;
using Solridex.InSync.Devices;
using Solridex.InSync.ServiceProxy;
using Solridex.InSync.ServiceProxy.Channels;
using Solridex.InSync.ServiceProxy.Data;
using Solridex.InSync.Subsystems.Analytics;
using Solridex.InSync.Subsystems.Archive;
using Solridex.InSync.Subsystems.AudioPlayer;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.Subsystems.DeviceManagement;
using Solridex.InSync.Subsystems.FootPedals;
using Solridex.InSync.Subsystems.Job;
using Solridex.InSync.Subsystems.Network;
using Solridex.InSync.Subsystems.Operation;
using Solridex.InSync.Subsystems.PACS;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.Subsystems.Session;
using Solridex.InSync.Subsystems.SystemTrayManagement;
using Solridex.InSync.Subsystems.UploadManagement;
using Solridex.InSync.Subsystems.WindowsHook;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows;
using Solridex.InSync.Windows.Authentication.ViewModels;
using Solridex.InSync.Windows.Home.Sinks;
using Solridex.Veracode.Cleansers;
using System.Net;
using System.Linq.Expressions;
using Solridex.InSync.Recording;
using Solridex.InSync.RecMic;
using Solridex.InSync.Subsystems.MicrophoneManagement;
using Solridex.InSync.Subsystems.Versions;
using Solridex.FootPedals;
using Solridex.InSync.Devices.Workstation;
using Solridex.InSync.Subsystems.Tickets;
using System.Windows.Controls;
using Solridex.DataFlow;
using Solridex.InSync.Microphones;
using Solridex.InSync.SpeechMike;
using Solridex.InSync.PowerMic;

namespace Solridex.InSync
{
    public partial class App : Application,
        IArchiveManagementSink,
        ICacheManagementSink,
        IDeviceManagementSink,
        IAudioPlayerSubsystemListenerSink,
        IFootPedalSubsystemSink,
        IHomeControllerSink,
        IJobSubsystemListener,
        INetworkSubsystemListener,
        IOperationSubsystemSink,
        IPACSSubsystemListenerSink,
        IPreferencesListenerSink,
        ISessionListenerSink,
        IUploadListenerSink,
        IUploadManagementSink,
        IMicrophoneManagementSubsystemListenerSink,
        IPreferencesSink,
        ISystemTrayManagementSink,
        ITicketSubsystemSink,
        IVersionSubsystemSink,
        IWindowsHookSink
    {
        #region Methods

        /// <summary>
        /// Returns Success with the loaded session and new credentials, Failure with a user-facing
        /// message, or Canceled only when webLoginViewModel records that the user cancelled. The
        /// Start trace event written here is paired with the Stop event in the finally block.
        /// </summary>
        public async Task<AuthenticationResult<LoginResultViewModel>> ProcessOAuthLoginAsync(WebLoginViewModel webLoginViewModel, LoginCredentialsViewModel loginCredentials, IAuthorizeChannelWorker authorizeChannelWorker, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "ProcessOAuthLoginAsync");

            // Builds a "user|client" hint with each half Base64URL-encoded. A missing half is
            // encoded from string.Empty, so the separator is always present whenever at least one
            // name is known.
            string GetCredentialString()
            {
                // loginCredentials may be null; the null-conditional access then treats both names
                // as missing.
                var hasUsername = !string.IsNullOrEmpty(loginCredentials?.UserName);
                var hasClientName = !string.IsNullOrEmpty(loginCredentials?.ClientName);

                if (hasUsername && hasClientName)
                    return $"{EncodeToBase64URL(loginCredentials.UserName)}|{EncodeToBase64URL(loginCredentials.ClientName)}";

                if (hasUsername)
                    return $"{EncodeToBase64URL(loginCredentials.UserName)}|{EncodeToBase64URL(string.Empty)}";

                if (hasClientName)
                    return $"{EncodeToBase64URL(string.Empty)}|{EncodeToBase64URL(loginCredentials.ClientName)}";

                // With neither name set, no hint is produced and null is passed straight to
                // OAuthLoginAsync.
                return null;
            }

            try
            {
                // Read before any await and reused later for the device lookup, after the session
                // has been loaded.
                var workstationIdentifier = preferences.WorkstationIdentifier;

                #region Validate credentials

                // new Uri throws on a malformed completion URL setting; the general catch below
                // turns that into the generic login error.
                var sessionToken = await serviceProxy.OAuthLoginAsync(
                    Settings.Default.OAuthClientId,
                    new Uri(Settings.Default.OAuthLoginCompletedURL),
                    Version,
                    Environment.MachineName,
                    GetCredentialString(),
                    authorizeChannelWorker,
                    cancellationToken);

                // A null token means the login produced no session; this is reported as a failure
                // without logging or analytics.
                if (sessionToken == null)
                {
                    return new AuthenticationResult<LoginResultViewModel>.Failure(Default_Error_Message);
                }

                var loadUserSessionResult = await InitializeUserSessionAsync(sessionToken, cancellationToken);

                UserSessionViewModel userSession;

                // Translates the session result into this method's result type. A null
                // ErrorMessage falls back to Default_Error_Message, and the default arm catches
                // any other subtype or a null result, since null matches no type pattern.
                switch (loadUserSessionResult)
                {
                    case AuthenticationResult<UserSessionViewModel>.Success success:
                        userSession = success.Data;
                        break;
                    case AuthenticationResult<UserSessionViewModel>.Failure failure:
                        return new AuthenticationResult<LoginResultViewModel>.Failure(failure.ErrorMessage ?? Default_Error_Message);
                    default:
                        return new AuthenticationResult<LoginResultViewModel>.Failure(Default_Error_Message);
                }

                #endregion

                // The device result is non-generic; only success lets the login continue.
                var workstationDeviceResult = await GetWorkstationDeviceAsync(userSession, workstationIdentifier, cancellationToken);

                switch (workstationDeviceResult)
                {
                    case AuthenticationResult.Success _:
                        break;
                    case AuthenticationResult.Failure failure:
                        return new AuthenticationResult<LoginResultViewModel>.Failure(failure.ErrorMessage ?? Default_Error_Message);
                    default:
                        return new AuthenticationResult<LoginResultViewModel>.Failure(Default_Error_Message);
                }

                // Names and client code come from the server's session rather than from what was
                // typed, so later logins reuse the server's values. Password is left null and only
                // the new refresh token is kept. The remember flags come from the input and
                // default to false when loginCredentials is null.
                var newLoginCredentials = new LoginCredentialsViewModel
                {
                    UserId = userSession.UserId,
                    UserName = userSession.UserName,
                    ClientName = userSession.ClientCode,

                    Password = null,
                    RefreshToken = sessionToken.RefreshToken,

                    RememberUserName = loginCredentials?.RememberUserName ?? false,
                    RememberPassword = loginCredentials?.RememberPassword ?? false,

                    LastLogin = DateTime.Now
                };

                // Called with no arguments, so newLoginCredentials is not passed to it; the
                // credentials reach the caller only through the returned result.
                await cacheManagement.SaveLoginToDiskAsync();

                return new AuthenticationResult<LoginResultViewModel>.Success(
                    new LoginResultViewModel
                    {
                        UserSession = userSession,
                        LoginCredentials = newLoginCredentials
                    });
            }
            catch (OperationCanceledException)
            {
                // A cancellation that the web login view did not record as the user's own is
                // reported as a failure to reach the login site, with a warning trace.
                if (!webLoginViewModel.DidCancel)
                {
                    traceSource.TraceEvent(TraceEventType.Warning, 0, $"Login operation was cancelled");
                    return new AuthenticationResult<LoginResultViewModel>.Failure("Unable to reach login site. Please try again.");
                }
                else
                    return new AuthenticationResult<LoginResultViewModel>.Canceled();
            }
            catch (Exception exception)
            {
                // Full exception details go to the trace and to analytics; the user sees only a
                // generic message.
                traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(ProcessOAuthLoginAsync)}: {exception}");
                analyticsSubsystem.TrackException(exception);
                return new AuthenticationResult<LoginResultViewModel>.Failure("Error occurred during login. Please try again.");
            }
            finally
            {
                // Runs on every exit, including the early returns, so each Start event gets its
                // Stop.
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Same sequence as ProcessOAuthLoginAsync, but the session token comes from exchanging a
        /// stored refresh token, with no web view and no name hint. There is no Canceled outcome on
        /// this path.
        /// </summary>
        public async Task<AuthenticationResult<LoginResultViewModel>> ProcessRefreshTokenLoginAsync(string refreshToken, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, "ProcessRefreshTokenLoginAsync");

            try
            {
                var workstationIdentifier = preferences.WorkstationIdentifier;

                #region Validate Refresh Token

                // A null result here covers an exchange that produced no session, and is handled
                // like a failed OAuth login.
                var sessionToken = await serviceProxy.ExchangeRefreshTokenAsync(
                    Settings.Default.OAuthClientId,
                    refreshToken,
                    Version,
                    Environment.MachineName,
                    cancellationToken);

                if (sessionToken == null)
                {
                    return new AuthenticationResult<LoginResultViewModel>.Failure(Default_Error_Message);
                }

                var loadUserSessionResult = await InitializeUserSessionAsync(sessionToken, cancellationToken);

                UserSessionViewModel userSession;

                switch (loadUserSessionResult)
                {
                    case AuthenticationResult<UserSessionViewModel>.Success success:
                        userSession = success.Data;
                        break;
                    case AuthenticationResult<UserSessionViewModel>.Failure failure:
                        return new AuthenticationResult<LoginResultViewModel>.Failure(failure.ErrorMessage ?? Default_Error_Message);
                    default:
                        return new AuthenticationResult<LoginResultViewModel>.Failure(Default_Error_Message);
                }

                #endregion

                var workstationDeviceResult = await GetWorkstationDeviceAsync(userSession, workstationIdentifier, cancellationToken);

                switch (workstationDeviceResult)
                {
                    case AuthenticationResult.Success _:
                        break;
                    case AuthenticationResult.Failure failure:
                        return new AuthenticationResult<LoginResultViewModel>.Failure(failure.ErrorMessage ?? Default_Error_Message);
                    default:
                        return new AuthenticationResult<LoginResultViewModel>.Failure(Default_Error_Message);
                }

                // The refresh token from the new session replaces the one passed in. Both remember
                // flags are set to true regardless of any earlier choice.
                var newLoginCredentials = new LoginCredentialsViewModel
                {
                    UserId = userSession.UserId,
                    UserName = userSession.UserName,
                    ClientName = userSession.ClientCode,

                    Password = null,
                    RefreshToken = sessionToken.RefreshToken,

                    RememberUserName = true,
                    RememberPassword = true,

                    LastLogin = DateTime.Now
                };

                await cacheManagement.SaveLoginToDiskAsync();

                return new AuthenticationResult<LoginResultViewModel>.Success(new LoginResultViewModel
                {
                    UserSession = userSession,
                    LoginCredentials = newLoginCredentials
                });
            }
            catch (OperationCanceledException)
            {
                // Every cancellation on this path is reported as a failure to reach the login
                // site, and no trace event is written for it.
                return new AuthenticationResult<LoginResultViewModel>.Failure("Unable to reach login site. Please try again.");
            }
            catch (Exception exception)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(ProcessRefreshTokenLoginAsync)}: {exception}");
                analyticsSubsystem.TrackException(exception);
                return new AuthenticationResult<LoginResultViewModel>.Failure("Error occurred during login. Please try again.");
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Each rule appends its own line instead of returning early, so one Failure lists every
        /// unmet requirement. A requirement left null reads as 0 or false through GetValueOrDefault
        /// and is therefore skipped.
        /// </summary>
        public static AuthenticationResult ValidatePassword(string username, SecureString newPassword, ClientPasswordComplexitySettingsViewModel passwordRequirements)
        {
            var errorMessages = new StringBuilder(1000);

            // With no minimum configured, the value is 0 and this check can never fail.
            var minimumLength = passwordRequirements.MinimumLength.GetValueOrDefault();

            if (minimumLength > newPassword.Length)
            {
                errorMessages.AppendLine($"Password does not meet minimum length requirement of {minimumLength}.");
            }

            var patternLength = passwordRequirements.PatternLength.GetValueOrDefault();

            if (patternLength > 0)
            {
                // NetworkCredential exposes the SecureString's contents as a plain string through
                // Password. Each check builds its own instance.
                var networkCredential = new NetworkCredential(string.Empty, newPassword);

                // Reaching patternLength fails the check, so patternLength - 1 is the largest
                // allowed value. For example, with patternLength 3, a result of 3 fails and a
                // result of 2 passes.
                var longestRun = networkCredential.Password.LongestRun((a, b) => object.Equals(a, b));
                if (longestRun >= patternLength)
                {
                    errorMessages.AppendLine($"Password contains {longestRun} consecutive characters. {patternLength - 1} is the maximum allowed.");
                }
            }

            var requireUpperCase = passwordRequirements.RequireUpperCase.GetValueOrDefault();

            if (requireUpperCase)
            {
                var networkCredential = new NetworkCredential(string.Empty, newPassword);

                if (!networkCredential.Password.Any(c => char.IsUpper(c)))
                {
                    errorMessages.AppendLine("Password does not contain upper case characters.");
                }
            }

            var requireLowerCase = passwordRequirements.RequireLowerCase.GetValueOrDefault();

            if (requireLowerCase)
            {
                var networkCredential = new NetworkCredential(string.Empty, newPassword);

                if (!networkCredential.Password.Any(c => char.IsLower(c)))
                {
                    errorMessages.AppendLine("Password does not contain lower case characters.");
                }
            }

            var requireNumeric = passwordRequirements.RequireNumerical.GetValueOrDefault();

            if (requireNumeric)
            {
                var networkCredential = new NetworkCredential(string.Empty, newPassword);

                if (!networkCredential.Password.Any(c => char.IsDigit(c)))
                {
                    errorMessages.AppendLine("Password does not contain numerical characters.");
                }
            }

            var requireSpecial = passwordRequirements.RequireSpecial.GetValueOrDefault();

            if (requireSpecial)
            {
                var networkCredential = new NetworkCredential(string.Empty, newPassword);

                // Anything that is not a letter or digit counts as special, including spaces and
                // punctuation.
                if (!networkCredential.Password.Any(c => !char.IsLetterOrDigit(c)))
                {
                    errorMessages.AppendLine("Password does not contain any non-alphanumeric characters.");
                }
            }

            // Slides a window of usernamePatternLength characters across the password and fails if
            // any window appears anywhere in the username, ignoring case. For example, with
            // username "jsmith", length 3 and password "Xsmi9", the windows are "Xsm", "smi" and
            // "mi9"; "smi" is found, so the check fails.
            var usernamePatternLength = passwordRequirements.UsernamePatternLength.GetValueOrDefault();

            if (usernamePatternLength > 0)
            {
                // If the password is shorter than the window, the upper bound is negative and no
                // window is checked.
                for (var i = 0; i <= newPassword.Length - usernamePatternLength; i++)
                {
                    var networkCredential = new NetworkCredential(string.Empty, newPassword);
                    var segment = networkCredential.Password.Substring(i, usernamePatternLength);

                    if (username.IndexOf(segment, StringComparison.InvariantCultureIgnoreCase) >= 0)
                    {
                        // A window of one character means any single shared character fails, so
                        // the message is worded differently for that case.
                        if (usernamePatternLength == 1)
                            errorMessages.AppendLine($"Password contains characters that also appear in the username: {username}. No characters from the username are allowed.");
                        else
                            errorMessages.AppendLine($"Password contains {usernamePatternLength} consecutive characters that also appear in the username: {username}. {usernamePatternLength - 1} is the maximum allowed.");
                        // Stops at the first matching window so this rule adds only one message.
                        break;
                    }
                }
            }

            // Success is returned only when no rule appended text.
            if (errorMessages.Length > 0)
                return new AuthenticationResult.Failure(errorMessages.ToString());
            return new AuthenticationResult.Success();
        }

        /// <summary>
        /// Produces the URL-safe Base64 alphabet without padding. For example, "ab" encodes to
        /// bytes 0x61 0x62, then to "YWI=", and finally to "YWI" once the padding is trimmed.
        /// Encoding.ASCII replaces characters outside ASCII with '?' before encoding.
        /// </summary>
        private static string EncodeToBase64URL(string decodedString)
        {
            var bytes = Encoding.ASCII.GetBytes(decodedString);
            var base64 = Convert.ToBase64String(bytes);
            // '+' and '/' are swapped for '-' and '_', and trailing '=' padding is removed, so the
            // result can travel in a URL without escaping.
            var base64url = base64
                .Replace('+', '-')
                .Replace('/', '_')
                .TrimEnd('=');

            return base64url;
        }

        #endregion
    }
}

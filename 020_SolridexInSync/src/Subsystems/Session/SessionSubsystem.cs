/*
 * Tracks the signed-in user session, tells registered listeners when it changes, and checks once a
 * minute while a session is set whether it may continue. A one-slot semaphore guards set and
 * clear: either call fails at once if another change holds the slot, and the busy probe tests that
 * same slot. Initialize must run first, because it creates the timer and hooks mouse and keyboard
 * activity, which stamps the last input time. Each tick either keeps the session, renews its
 * token, or verifies the server session through the listeners. If any of these checks fails, the
 * session is cleared inside a logout operation.
 */
using Solridex.InSync.ViewModels;
using Solridex.InSync.Subsystems.Preferences;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Solridex.InSync.ServiceProxy.Data;
using Solridex.InSync.Subsystems.Operation;
using Solridex.InSync.Subsystems.Analytics;
using Solridex.InSync.Subsystems.WindowsHook;

namespace Solridex.InSync.Subsystems.Session
{
    public class SessionSubsystem
    {
        #region Session Timout Fields

        /// <summary>
        /// Ticks every minute on the dispatcher of the thread that ran Initialize. Setting a
        /// session enables it and clearing disables it, so ticks only run while a session is set.
        /// </summary>
        DispatcherTimer timerTimeout;

        /// <summary>
        /// Stamped by every mouse or keyboard hook event and compared with the user's session
        /// timeout. It holds its default value until the first such event arrives.
        /// </summary>
        DateTimeOffset lastSessionActivity;
        /// <summary>
        /// Set when a session is set and after each successful token renewal or server check. A
        /// server check is due once this value is more than five minutes old.
        /// </summary>
        DateTimeOffset lastSessionVerify;

        #endregion

        #region Fields

        /// <summary>
        /// The active session, or null after a clear. Only set and clear write it, and both do so
        /// while holding the semaphore.
        /// </summary>
        UserSessionViewModel currentSession;

        #endregion

        #region Dependencies

        TraceSource traceSource;

        /// <summary>
        /// Only ever taken with a zero timeout, so set, clear and the busy probe never block: they
        /// either get the slot at once or report that a change is in progress.
        /// </summary>
        SemaphoreSlim semaphore;

        /// <summary>
        /// Being a set, it holds each sink once. Notifications copy it to a list first, so a sink
        /// that adds or removes listeners during its call does not disturb the loop.
        /// </summary>
        HashSet<ISessionListenerSink> observers = new HashSet<ISessionListenerSink>();

        PreferencesSubsystem preferencesSubsystem;
        AnalyticsSubsystem analyticsSubsystem;
        WindowsHookSubsystem windowsHookSubsystem;
        OperationSubsystem operationSubsystem;

        #endregion

        #region Constructors

        public SessionSubsystem()
        {
            traceSource = new TraceSource(this.GetType().FullName);
            semaphore = new SemaphoreSlim(1, 1);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Must follow Initialize, because the hook subsystem is only stored there. It detaches the
        /// two activity handlers and leaves the timer and the listeners as they are.
        /// </summary>
        public void Dispose()
        {
            // UNHOOK EVENTS FRM WINDOW HOOK SUBSYSTEM
            windowsHookSubsystem.MouseActivity -= WindowsHookSubsystem_MouseActivity;
            windowsHookSubsystem.KeyboardActivity -= WindowsHookSubsystem_KeyboardActivity;
        }

        #endregion

        #region Startup / Shutdown

        /// <summary>
        /// Must run once before any other member: it stores the subsystems used later, builds the
        /// timer in its disabled state and subscribes to input activity.
        /// </summary>
        public void Initialize(PreferencesSubsystem preferencesSubsystem, AnalyticsSubsystem analyticsSubsystem,
            WindowsHookSubsystem windowsHookSubsystem, OperationSubsystem operationSubsystem)
        {
            traceSource.TraceEvent(TraceEventType.Start, Constants.TraceEventId.None, nameof(Initialize));

            try
            {
                this.preferencesSubsystem = preferencesSubsystem;
                this.analyticsSubsystem = analyticsSubsystem;
                this.windowsHookSubsystem = windowsHookSubsystem;
                this.operationSubsystem = operationSubsystem;

                // A new DispatcherTimer starts disabled and binds to the current thread's
                // dispatcher, so its ticks run on the thread that called Initialize.
                timerTimeout = new DispatcherTimer();
                timerTimeout.Interval = TimeSpan.FromMinutes(1);
                timerTimeout.Tick += timerTimeout_Tick;

                // SUBSCRIBE OT MOUSE AND KEYBOARD EVENTS FRM WINDOW HOOK SUBSYSTEM
                windowsHookSubsystem.MouseActivity += WindowsHookSubsystem_MouseActivity;
                windowsHookSubsystem.KeyboardActivity += WindowsHookSubsystem_KeyboardActivity;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, Constants.TraceEventId.None);
            }
        }

        #endregion

        #region ISessionSubsystem

        public async Task<bool> IsCurrentSessionChangingAsync()
        {
            // The zero wait only probes the slot. When the slot is free it is released again at
            // once, so the answer can be out of date as soon as it is returned.
            if (!await semaphore.WaitAsync(TimeSpan.Zero))
            {
                // Semaphore is busy, current session is changing
                return true;
            }
            else
            {
                semaphore.Release();
                return false;
            }
        }

        /// <summary>
        /// Gets the current session. NOTE: there is no guaruntee that the session returned will still be the active session at the time it is used
        /// </summary>
        [Obsolete("Potentially unsafe because current session could be changing")]
        public UserSessionViewModel GetCurrentSession()
        {
            return currentSession;
        }

        public async Task SetCurrentSessionAsync(UserSessionViewModel session, Operation.Operation operation)
        {
            // Fails fast rather than queueing behind another set or clear.
            if (!await semaphore.WaitAsync(TimeSpan.Zero))
            {
                traceSource.TraceEvent(TraceEventType.Information, Constants.TraceEventId.None,
                    "Unable to set current session, an operation is already in progress.");
                throw new InvalidOperationException("Session is currently being accessed by another process.");
            }

            try
            {
                // Restarting the verify clock puts the first server check about five minutes after
                // the session is set rather than on the first tick.
                lastSessionVerify = DateTimeOffset.Now;
                timerTimeout.IsEnabled = true;

                // The field is written before listeners run, so they see the new session.
                // Listeners are awaited while the slot is held, so a listener that sets or clears
                // the session from its handler gets an InvalidOperationException.
                currentSession = session;
                await OnSessionChangedAsync(currentSession, operation);
            }
            finally
            {
                semaphore.Release();
            }
        }

        public async Task ClearCurrentSessionAsync(Operation.Operation operation)
        {
            if (!await semaphore.WaitAsync(TimeSpan.Zero))
            {
                traceSource.TraceEvent(TraceEventType.Information, Constants.TraceEventId.None,
                    "Unable to clear current session, an operation is already in progress.");
                throw new InvalidOperationException("Session is currently being accessed by another process.");
            }

            try
            {
                // Disabling the timer stops further renewal checks. Listeners are then told of the
                // change with a null session.
                currentSession = null;
                timerTimeout.IsEnabled = false;

                await OnSessionChangedAsync(currentSession, operation);
            }
            finally
            {
                semaphore.Release();
            }
        }

        #endregion

        #region Listeners

        public void AddListener(ISessionListenerSink sink)
        {
            traceSource.TraceEvent(TraceEventType.Start, Constants.TraceEventId.None, nameof(AddListener));

            try
            {
                // A duplicate is only traced as a warning, and the set is left unchanged.
                if (observers.Contains(sink))
                {
                    traceSource.TraceEvent(TraceEventType.Warning, Constants.TraceEventId.None,
                        "Cannot add listener. It is already in queue.");
                    return;
                }

                observers.Add(sink);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, Constants.TraceEventId.None);
            }
        }

        public void RemoveListener(ISessionListenerSink sink)
        {
            traceSource.TraceEvent(TraceEventType.Start, Constants.TraceEventId.None, nameof(RemoveListener));

            try
            {
                // Remove returns false for an unknown sink, which is traced rather than thrown.
                if (!observers.Remove(sink))
                {
                    traceSource.TraceEvent(TraceEventType.Warning, Constants.TraceEventId.None,
                        "Cannot remove listener. It does not exist in queue.");
                }
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, Constants.TraceEventId.None);
            }
        }

        #endregion

        #region Callers

        private async Task OnSessionChangedAsync(UserSessionViewModel session, Operation.Operation operation)
        {
            // All listeners are started before any is awaited. If one faults, WhenAll still waits
            // for the rest and then rethrows, so the exception reaches the caller of set or clear.
            await Task.WhenAll(observers.ToList().Select(i => i.OnSessionChangedAsync(session, operation)));
        }

        private async Task<bool> OnRenewSessionTokenAsync(UserSessionViewModel session, OAuthSessionToken sessionToken, Login login, CancellationToken cancellationToken)
        {
            // The result is true only if every listener returns true, so replies of true, true and
            // false give false. With no listeners, All over the empty result gives true.
            return (await Task.WhenAll(observers.ToList().Select(i => i.OnRenewSessionTokenAsync(session, sessionToken, login, cancellationToken)))).All(i => i);
        }

        private async Task<bool> OnVerifyServerSessionAsync(OAuthSessionToken sessionToken, CancellationToken cancellationToken)
        {
            // Follows the same rule as renewal: every listener must confirm the server session,
            // and an empty listener set counts as confirmed.
            return (await Task.WhenAll(observers.ToList().Select(i => i.OnVerifyServerSessionAsync(sessionToken, cancellationToken)))).All(i => i);
        }

        #endregion

        #region Session Renewal - Timeout

        /// <summary>
        /// Returns true to keep the session. It returns false for a missing token or user id, for
        /// inactivity past the user's timeout, for a failed renewal or server check, and for any
        /// exception, which is first traced and reported to analytics.
        /// </summary>
        private async Task<bool> RenewSessionAsync(UserSessionViewModel session, CancellationToken cancellationToken)
        {
            try
            {
                // VALIDATE SESSION
                var sessionToken = session?.SessionToken as OAuthSessionToken;
                // The cast yields null both for a null session and for a token of another type, so
                // both cases end here.
                if (sessionToken == null)
                {
                    traceSource.TraceEvent(TraceEventType.Information, Constants.TraceEventId.None,
                        "Invalid session token for session renewal");
                    return false;
                }

                var user = session.User;
                if (user?.Id == null)
                {
                    traceSource.TraceEvent(TraceEventType.Information, Constants.TraceEventId.None,
                        "Invalid user for session renewal");
                    return false;
                }

                // CALCULATETIMEOUT STATUS
                TimeSpan sessionTimeout;
                // A missing timeout setting, or a value of zero, gives TimeSpan.Zero, which
                // switches off the inactivity check below. A setting of 30 gives thirty minutes.
                if (user?.UserSettings?.SessionTimeout is int timeoutMinutes)
                {
                    sessionTimeout = TimeSpan.FromMinutes(timeoutMinutes);
                }
                else
                {
                    sessionTimeout = TimeSpan.Zero;
                }
                
                // The remembered login may be null, and it is passed to the renewal listeners as
                // it is.
                var rememberedLogin = preferencesSubsystem.GetRememberedLogin(user.Id);

                if (rememberedLogin?.RememberPassword != true)   // IF THE USER DID NOT SELECT “REMEMBER“ME” en user can be timed out of the system due to inactivity
                {
                    // With a 30 minute timeout and the last input at 09:00, a tick at 09:31
                    // compares 09:30 < 09:31 and ends the session, while a tick at 09:29 lets it
                    // continue.
                    if (sessionTimeout != TimeSpan.Zero &&                                          // SESSION HAS AN EXPIRATION
                        lastSessionActivity.Add(sessionTimeout) < DateTimeOffset.Now)              // INACTIVE user WITHIN SESSION PERIOD
                    {
                        traceSource.TraceEvent(TraceEventType.Information, Constants.TraceEventId.None,
                            "Session expired due to inactivity");
                        return false;
                    }
                }

                // RENEW SESSION TOKEN (IFNEEDED)
                var renewalPeriod = TimeSpan.FromMinutes(15);
                // A token that expires at 10:10 is renewed by a tick at 09:56, because 10:10 <=
                // 10:11. Taking this branch skips the separate server check.
                if (sessionToken.ExpirationDate <=
                    DateTimeOffset.Now
                        .Add(renewalPeriod)) // IF THE CURRENT SESSION TOKEN WILL EXPIRE WITHIN THE LIFE OF THE NEXT BACKGROUND
                                             // CHECK RENEW THE SESSION TOKEN
                {
                    if (!await OnRenewSessionTokenAsync(session, sessionToken, rememberedLogin, cancellationToken))
                    {
                        return false;
                    }
                    // A successful renewal also counts as a server check, so the five-minute
                    // verify clock restarts.
                    lastSessionVerify = DateTimeOffset.Now;
                }
                else
                {
                    // VERIFY THE SERVER SESSION IF IT WAS NOT VERIFIED IN THE LAST 5 MINUTES
                    var verifyPeriod = TimeSpan.FromMinutes(5);
                    // With one-minute ticks, a session last verified at 10:00 is next checked on
                    // the first tick after 10:05.
                    if (lastSessionVerify.Add(verifyPeriod) < DateTimeOffset.Now)
                    {
                        if (!await OnVerifyServerSessionAsync(sessionToken, cancellationToken))
                        {
                            return false;
                        }
                        lastSessionVerify = DateTimeOffset.Now;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, Constants.TraceEventId.None,
                    $"Error in {nameof(RenewSessionAsync)}: {ex}");

                analyticsSubsystem.TrackException(ex);
                return false;
            }
        }

        /// <summary>
        /// As an async void timer handler it catches every exception itself, so none reaches the
        /// dispatcher. The timer keeps ticking while this handler awaits, so a later tick can begin
        /// before this one ends.
        /// </summary>
        private async void timerTimeout_Tick(object sender, EventArgs e)
        {
            try
            {
                var cancellationToken = CancellationToken.None;

                // Copying the field to a local keeps the checked session fixed even if a clear
                // happens during the awaits below.
                var session = currentSession;
                if (session == null) { return; }    // FYI IF NO SESSION, TIMER SHOULD BE DISABLED

                // ATTEMPT TO RENEW SESSION (IF THE SERVER IS UNCONNECTABLE, WE ARE NOT LOGGING OUT/DISCONNECTING DEVICES)
                var isSessionValid = await RenewSessionAsync(session, cancellationToken);
                if (isSessionValid)
                {
                    return;
                }

                // INVALID SESSION (LOGOUT)
                var op = new Operation.Operation() { Description = "Logout", ShouldWaitWhenBusy = true };
                // The logout runs through the operation subsystem with ShouldWaitWhenBusy set. If
                // another set or clear holds the slot, the clear throws, and the catch below
                // traces and reports the exception.
                await operationSubsystem.ExecuteAsync(op, async op2 =>
                {
                    await ClearCurrentSessionAsync(op2);
                });
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, Constants.TraceEventId.None,
                    $"Error in {nameof(timerTimeout_Tick)}: {ex}");

                analyticsSubsystem.TrackException(ex);
            }
        }

        /// <summary>
        /// Any key or mouse event counts as activity. Only the time of the event is kept, not its
        /// data.
        /// </summary>
        private void WindowsHookSubsystem_KeyboardActivity(object sender, EventArgs e)
        {
            lastSessionActivity = DateTimeOffset.Now;
        }

        private void WindowsHookSubsystem_MouseActivity(object sender, EventArgs e)
        {
            lastSessionActivity = DateTimeOffset.Now;
        }

        #endregion
    }
}

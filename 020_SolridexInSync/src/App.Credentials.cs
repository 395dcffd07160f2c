/*
 * Implements the login, forget-credentials and change-password flows by driving view models. Each
 * async task reads a view model, calls an authentication helper and writes the outcome back, while
 * each event handler records a dialog choice on a view model and sets IsDone. LoginAsync tries a
 * remembered login first and falls back to the manual prompt. RemoveCredentialsAsync builds a
 * dialog view model with CreateRemoveCredentialsViewModel, awaits the user's choice, then updates
 * both the credential list and the stored preferences. Every method traces its start and stop, and
 * turns exceptions into a trace entry plus either a message box or an error message on the view
 * model.
 */
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Authentication.ViewModels;
using Solridex.ShadowSync.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Solridex.InSync
{
    /// <summary>
    /// Partial class implementing authentication
    /// </summary>
    partial class App
    {
        #region async tasks

        /// <summary>
        /// Automatic login is attempted only when both the user name and the password are
        /// remembered; a null view model fails the first test, so it goes straight to the manual
        /// path with null.
        /// </summary>
        private async Task LoginAsync(LoginCredentialsViewModel loginCredentialsViewModel)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(LoginAsync));
            try
            {
                LoginResultViewModel loginResult = 
                    loginCredentialsViewModel?.RememberUserName == true && loginCredentialsViewModel.RememberPassword 
                        ? await ProcessAutomaticLoginAsync(loginCredentialsViewModel, appCancellationToken) 
                        : null;
                
                // A null result, either from skipping the automatic attempt or from the attempt
                // itself, means the user is prompted through the credential selection view model.
                if (loginResult == null)
                    loginResult = await ProcessManualLoginAsync(selectCredentialsViewModel, loginCredentialsViewModel, appCancellationToken);

                // Reached only when no exception occurred, so a failed login leaves the previous
                // LoginResult in place and shows a message instead.
                loginViewModel.LoginResult = loginResult;
            }
            catch(Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(LoginAsync)}: {ex}");
                DisplayMessage("Unable to login.", "Login Failed", MessageBoxImage.Error);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        private async Task RemoveCredentialsAsync(LoginCredentialsViewModel loginCredentialsViewModel)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(RemoveCredentialsAsync));
            try
            {
                // A missing view model or id throws here, which the catch below reports as a
                // failed removal without opening the dialog.
                Uri credentialId = loginCredentialsViewModel?.UserId;
                if (credentialId == null)
                    throw new InvalidOperationException("Credential id is null");

                // Forgetting only the password is offered when one is remembered; the whole login
                // can always be forgotten.
                var removeCredentialsViewModel = CreateRemoveCredentialsViewModel(loginCredentialsViewModel.RememberPassword);
                // The dialog's commands set the Should flags and IsDone on this view model; the
                // flags are read only after this await returns.
                await AskToRemoveCredentialsAsync(removeCredentialsViewModel, loginWindow, appCancellationToken);

                // The forget-everything command sets both flags, so this branch is checked first
                // and wins; cancel sets neither flag and falls through with no change.
                if (removeCredentialsViewModel.ShouldRemoveUsername)
                {
                    // The list entry is removed before the stored login, so if the view model is
                    // not in the list the exception skips the preferences update.
                    if (!selectCredentialsViewModel.LoginCredentials.Remove(loginCredentialsViewModel))
                        throw new InvalidOperationException("Credential could not be removed from list");

                    preferences.RemoveRememberedLogin(credentialId);
                }
                else if (removeCredentialsViewModel.ShouldRemovePassword)
                {
                    // The flag is cleared before the model is built, so the updated stored login
                    // is created from a view model with RememberPassword false.
                    loginCredentialsViewModel.RememberPassword = false;
                    var login = ModelFactory.Create(loginCredentialsViewModel, authenticationEncryption);
                    preferences.UpdateRememberedLogin(login);
                }
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(RemoveCredentialsAsync)}: {ex}");
                DisplayMessage("Unable to remove login credentials.", "Remove Failed", MessageBoxImage.Error);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        private async Task DoChangePasswordAsync(ChangePasswordViewModel viewModel, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(DoChangePasswordAsync));
            try
            {
                // Clears the error, expiry and processing state left by any earlier attempt before
                // the request starts.
                viewModel.ErrorMessage = null;
                viewModel.IsProcessing = true;
                viewModel.IsExpired = false;

                // A temporary credentials view model carries the current client, user name and
                // password into ProcessChangePasswordAsync.
                var loginCredentialsViewModel = new LoginCredentialsViewModel()
                {
                    ClientName = viewModel.Client,
                    UserName = viewModel.UserName,
                    Password = viewModel.Password
                };

                var result = await ProcessChangePasswordAsync(loginCredentialsViewModel, viewModel.NewPassword, viewModel.VerifyPassword, viewModel.PasswordRequirements, cancellationToken);

                // Only a success result marks the prompt done; failures leave IsDone untouched so
                // the user can retry after reading the message.
                if (result is AuthenticationResultWithErrorData<PasswordComplexitySettings>.Success)
                {
                    viewModel.PasswordChangeSucceeded = true;
                    viewModel.IsDone = true;
                }
                else if (result is AuthenticationResultWithErrorData<PasswordComplexitySettings>.Failure failure)
                {
                    viewModel.ErrorMessage = failure.ErrorMessage;
                    // A failure may carry complexity settings; when present they replace the
                    // displayed requirements, otherwise the old ones stay.
                    PasswordComplexitySettings passwordComplexitySettings = failure.ErrorData;
                    if (passwordComplexitySettings != null)
                        viewModel.PasswordRequirements = ViewModelFactory.Create(passwordComplexitySettings);
                    viewModel.PasswordChangeSucceeded = false;
                }
                else
                {
                    // Any other result type is treated as a generic failure.
                    viewModel.ErrorMessage = "Unable to change password.";
                    viewModel.PasswordChangeSucceeded = false;
                }
            }
            catch (Exception ex)
            {
                // An exception sets only the error message and leaves PasswordChangeSucceeded as
                // it was.
                traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(DoChangePasswordAsync)}: {ex}");
                viewModel.ErrorMessage = "Unable to change password.";
            }
            finally
            {
                // Runs on every path, so the form is never left in the processing state.
                viewModel.IsProcessing = false;
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// Wires the three commands of the remove dialog to one local function that records the
        /// choice and closes the dialog. Forgetting only the password is offered when one is
        /// remembered.
        /// </summary>
        private RemoveCredentialsViewModel CreateRemoveCredentialsViewModel(bool rememberPassword)
        {
            var removeCredentialsViewModel = new RemoveCredentialsViewModel();
            // Controls whether the password-only option is offered.
            removeCredentialsViewModel.CanRemovePassword = rememberPassword;
            // Argument pairs: (true, true) forgets the whole login, (false, true) forgets only the
            // password, (false, false) cancels and changes nothing.
            removeCredentialsViewModel.RemoveCredentialsCommand = new ActionCommand(() => RemoveCredentials(true, true));
            removeCredentialsViewModel.RemovePasswordCommand = new ActionCommand(() => RemoveCredentials(false, true));
            removeCredentialsViewModel.Cancel = new ActionCommand(() => RemoveCredentials(false, false));
            return removeCredentialsViewModel;

            // Captures the view model being built, so each command writes its choice to the same
            // instance that RemoveCredentialsAsync reads after the dialog finishes.
            void RemoveCredentials(bool shouldRemoveUserame, bool shouldRemovePassword)
            {
                traceSource.TraceEvent(TraceEventType.Start, 0, nameof(RemoveCredentials));
                try
                {
                    removeCredentialsViewModel.ShouldRemoveUsername = shouldRemoveUserame;
                    removeCredentialsViewModel.ShouldRemovePassword = shouldRemovePassword;
                    removeCredentialsViewModel.IsDone = true;
                }
                catch (Exception ex)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(RemoveCredentials)}: {ex}");
                    DisplayMessage("Unable to remove credentials.", "Remove Failed", MessageBoxImage.Error);
                }
                finally
                {
                    traceSource.TraceEvent(TraceEventType.Stop, 0);
                }
            }
        }

        /// <summary>
        /// Records the chosen remember options and sets IsDone for the save-credentials prompt,
        /// following the same pattern as the remove dialog.
        /// </summary>
        private void SelectSaveOption(SaveCredentialsViewModel saveCredentialsViewModel, bool shouldRememberUsername, bool shouldRememberPassword)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(SelectSaveOption));
            try
            {
                saveCredentialsViewModel.ShouldRememberUsername = shouldRememberUsername;
                saveCredentialsViewModel.ShouldRememberPassword = shouldRememberPassword;
                saveCredentialsViewModel.IsDone = true;
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(SelectSaveOption)}: {ex}");
                DisplayMessage("Unable to select save credentials option.", "Update Failed", MessageBoxImage.Error);
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        /// <summary>
        /// Cancelling marks the change as not succeeded and finishes the prompt without touching
        /// the error message.
        /// </summary>
        private void DoCancel(ChangePasswordViewModel viewModel)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(DoCancel));
            try
            {
                viewModel.PasswordChangeSucceeded = false;
                viewModel.IsDone = true;
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in {nameof(DoCancel)}: {ex}");
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }
        #endregion
    }
}

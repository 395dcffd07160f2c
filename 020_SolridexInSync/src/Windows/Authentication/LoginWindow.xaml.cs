/*
 * Hosts the login pages in a frame and moves between them asynchronously through that frame's
 * navigation service. When the window closes before the login flow has finished, it marks the view
 * model as done with a null result. Any failure during close is traced rather than thrown.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Solridex.InSync.Common;
using Solridex.InSync.Windows.Authentication.ViewModels;
using Solridex.WpfPatterns;

namespace Solridex.InSync.Windows.Authentication
{
   /// <summary>
   /// The view that Authenticates the user
   /// </summary>
   public partial class LoginWindow : Window
   {
      private TraceSource traceSource;

      /// <summary>
      /// Backing dependency property for LoginViewModel, defaulting to null, so the view model can
      /// be set or bound like any other window property.
      /// </summary>
      public static readonly DependencyProperty LoginViewModelProperty =
         DependencyProperty.Register(
            nameof(LoginViewModel),
            typeof(LoginViewModel),
            typeof(LoginWindow),
            new PropertyMetadata(null));
      public LoginViewModel LoginViewModel
      {
         get { return (LoginViewModel)GetValue(LoginViewModelProperty); }
         set { SetValue(LoginViewModelProperty, value); }
      }

      private NavigationService navigationService;

      public LoginWindow()
      {
         traceSource = new TraceSource(GetType().FullName);
         InitializeComponent();
         // Must run after InitializeComponent, because frameNav only exists once the XAML has
         // loaded.
         navigationService = frameNav.NavigationService;
      }

      /// <summary>
      /// Waits until the frame's navigation to the page finishes or the token cancels it.
      /// </summary>
      public async Task NavigateAsync(Page page, CancellationToken cancellationToken)
      {
         await
            navigationService
               .NavigateAsync(
                  page,
                  cancellationToken);
      }

      public async Task BackAsync(CancellationToken cancellationToken)
      {
         await
            navigationService
               .GoBackAsync(
                  cancellationToken);
      }

      protected override void OnClosed(EventArgs e)
      {
         base.OnClosed(e);

         traceSource.TraceEvent(TraceEventType.Start, 0, "OnClosed");
         {
            try
            {
               // A null LoginResult with IsDone set tells readers of the view model that login
               // ended without a result.
               if (LoginViewModel.IsDone == false)
               {
                  // User probably closed window by clicking the X.
                  LoginViewModel.LoginResult = null;
                  LoginViewModel.IsDone = true;
               }
            }
            catch (Exception ex)
            {
               // A null LoginViewModel also lands here, so closing the window never throws.
               traceSource.TraceEvent(TraceEventType.Error, 0, $"Exception in OnClosed: {ex}");
            }
            finally
            {
               traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
         }
      }
   }
}

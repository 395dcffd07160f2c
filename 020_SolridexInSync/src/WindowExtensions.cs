/*
 * Extension methods for WPF windows: restoring from minimized, testing whether a window was shown
 * modally, moving it to a saved rectangle when that fits on a screen, showing a dialog through the
 * window's dispatcher, removing the maximize box through the Win32 style bits, and closing while
 * awaiting the Closed event. The methods share no state. The async ones need to run where the
 * window's dispatcher can process work, since the dialog is queued on it and the closes are driven
 * by its events.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Threading;
using Solridex.WpfPatterns;

namespace Solridex.InSync
{
    /// <summary>
    /// Extensions the extend the functionality of the <see cref="Window"/> class.
    /// </summary>
    public static class WindowExtensions
    {
        // https://stackoverflow.com/questions/2818179/how-do-i-restore-a-window-to-its-original-size-in-wpf-after-it-has-been-maximiz
        /// <summary>
        /// If the window is minimized, then it is un-minimized and brought into focus.
        /// </summary>
        public static void Restore(this Window window)
        {
            // Only the minimized state is changed; a maximized window stays maximized, and
            // Activate runs in every case.
            if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }
            window.Activate();
        }

        // https://stackoverflow.com/questions/5847327/wpf-check-if-window-is-modal        
        /// <summary>
        /// Indicates whether the specified window has the IsModal functionality.
        /// </summary>
        public static bool IsModal(this Window window)
        {
            // The self-assignment is a probe: any exception it throws is taken to mean "not
            // modal", not only InvalidOperationException.
            try
            {
                window.DialogResult = window.DialogResult; // If efective, this property throws an exception on nonmodal Windows
                return true;
            }
            catch // InvalidOperationException
            {
                return false;
            }
        }
          
        public static bool TryPlaceWindowAtRect(this Window window, Rect? rect)
        {
            // A null or empty rectangle leaves the window untouched and returns false.
            if (rect != null && rect != Rect.Empty)
            {
                var value = rect.Value;

                // A window that cannot be resized keeps its current size, and only the saved
                // position is tested and applied.
                bool resizable = window.ResizeMode == ResizeMode.CanResize || window.ResizeMode == ResizeMode.CanResizeWithGrip;

                // The casts truncate the fractional parts, so the containment test uses
                // whole-number bounds.
                Rectangle newBounds = new Rectangle()
                {
                    X = (int)value.X,
                    Y = (int)value.Y,
                    Width = resizable ? (int)value.Width : (int)window.Width,
                    Height = resizable ? (int)value.Height : (int)window.Height
                };

                foreach(Screen screen in Screen.AllScreens)
                {
                    // The bounds must fit completely inside a single screen's working area. For
                    // example, (100, 100, 800, 600) fits a 1920×1040 area and is applied. (1500,
                    // 100, 800, 600) reaches x = 2300, so no single screen contains it and false
                    // is returned.
                    if (screen.WorkingArea.Contains(newBounds))
                    {
                        window.Left = value.Left;
                        window.Top = value.Top;
                        if (resizable)
                        {
                            window.Width = value.Width;
                            window.Height = value.Height;
                        }

                        return true;

                    }
                }
            }

            return false;
        }

        public static Task<bool?> ShowDialogAsync(this Window window)
        {
            // ShowDialog is queued on the window's dispatcher, and the returned task finishes only
            // when the dialog closes, carrying its DialogResult.
            return window.Dispatcher.InvokeAsync(window.ShowDialog).Task;
        }

        public static async Task<bool?> ShowDialogAsync(this Window window, ICanBeDone target, CancellationToken cancellationToken)
        {
            Task<bool?> showDialogTask = window.ShowDialogAsync();
            Task targetWaitTask = target.WaitUntilDoneAsync(cancellationToken);
            Task visibilityTask = window.WhenIsVisibleChangesAsync(cancellationToken);

            // The wait for the target only starts after the visibility change; if the dialog ends
            // first, its result is returned directly. A canceled or failed visibility task is
            // rethrown by the await below.
            if (await Task.WhenAny(showDialogTask, visibilityTask) == visibilityTask)
            {
                await visibilityTask;

                if (await Task.WhenAny(showDialogTask, targetWaitTask) == targetWaitTask)
                {
                    try
                    {
                        await targetWaitTask;
                        // Setting DialogResult on the modal window closes it, so showDialogTask
                        // completes and its result is returned. Cancellation of the target wait
                        // closes it with false instead.
                        window.DialogResult = true;
                    }
                    catch (OperationCanceledException)
                    {
                        window.DialogResult = false;
                    }
                }
            }

            return await showDialogTask;
        }

        public static void DisableMaximizeButton(this Window window)
        {
            // The handle is zero until the window's native window has been created, and in that
            // case nothing is changed.
            IntPtr hwnd = new WindowInteropHelper(window).Handle;
            if (hwnd == IntPtr.Zero)
            {
                return;
            }

            int windowStyles = PInvokeWindows.GetWindowLong(hwnd, PInvokeWindows.GWL_STYLE);
            // Only the maximize-box bit is cleared; all other style bits are written back
            // unchanged.
            PInvokeWindows.SetWindowLong(hwnd, PInvokeWindows.GWL_STYLE, windowStyles & ~PInvokeWindows.WS_MAXIMIZEBOX);
        }

        private static class PInvokeWindows
        {
            /// <summary>
            /// GWL_STYLE is the Win32 index that selects the window style for GetWindowLong and
            /// SetWindowLong.
            /// </summary>
            public const int GWL_STYLE = -16;

            public const int WS_MAXIMIZEBOX = 0x00010000;
            public const int WS_MINIMIZEBOX = 0x00020000; // not used

            [DllImport("user32.dll")]
            public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

            [DllImport("user32.dll")]
            public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        }

        public static async Task WaitForCloseAsync(this Window window, CancellationToken cancellationToken)
        {
            var taskCompletionSource = new TaskCompletionSource<bool>();

            // Disposing the registration when the method returns stops a later cancellation from
            // touching the completed source.
            using (CancellationTokenRegistration registration = cancellationToken.Register(() => taskCompletionSource.TrySetCanceled()))
            {
                EventHandler closedHandler = (sender, e) => taskCompletionSource.TrySetResult(true);
                // The handler is attached before Close so that a Closed event raised during Close
                // is not missed.
                window.Closed += closedHandler;

                try
                {
                    window.Close();
                    // If the token is already canceled, this throws without awaiting. If the
                    // window does not close, the await below lasts until the token is canceled.
                    cancellationToken.ThrowIfCancellationRequested();
                    await taskCompletionSource.Task;
                }
                finally
                {
                    // The handler is detached on every path, including cancellation.
                    window.Closed -= closedHandler;
                }
            }
        }
    }
}

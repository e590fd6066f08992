using System;
using System.Windows.Input;
using System.Windows.Interop;

namespace PrintScanHub.Common
{
    /// <summary>
    /// The helpers that act on the main window (SwitchPages.MWindow).
    /// </summary>
    public static partial class Utilities
    {
        #region Main window

        private const int SW_RESTORE = 9;

        /// <summary>
        /// Brings the main window, restored if it is minimized, in front of the other windows.
        /// </summary>
        public static void ShowWindowTopmost()
        {
            MainWindow window = SwitchPages.MWindow;
            if (window == null)
            {
                return;
            }

            RunInUiThreadSync(() =>
            {
                IntPtr hwnd = new WindowInteropHelper(window).Handle;
                if (NativeMethods.IsIconic(hwnd) != 0)
                {
                    NativeMethods.ShowWindow(hwnd, SW_RESTORE);
                }
                window.Topmost = true;
                window.Topmost = false;
                window.Activate();
            });
        }

        /// <summary>
        /// Makes the main window the foreground window.
        /// </summary>
        public static void TrySetForegroundTopWindow()
        {
            MainWindow window = SwitchPages.MWindow;
            if (window == null)
            {
                return;
            }

            RunInUiThreadSync(() =>
            {
                NativeMethods.SetForegroundWindow(new WindowInteropHelper(window).Handle);
            });
        }

        /// <summary>
        /// Releases the mouse when a window of this thread holds it, so that a dialog opened now
        /// gets the clicks.
        /// </summary>
        public static void ReleaseMouseCapture()
        {
            if (NativeMethods.GetCapture() != IntPtr.Zero)
            {
                Mouse.Capture(null);
            }
        }

        #endregion
    }
}

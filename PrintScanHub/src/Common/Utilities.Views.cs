using System.Diagnostics;
using PrintScanHub.Assets.Style.Common;
using PrintScanHub.OEM;

namespace PrintScanHub.Common
{
    /// <summary>
    /// Helpers of the views: the browser and the tray icon.
    /// </summary>
    public static partial class Utilities
    {
        #region Browser

        /// <summary>
        /// Opens the address in the user's default browser.
        /// </summary>
        public static void OpenSupportUri(string uri)
        {
            Process.Start(new ProcessStartInfo(uri) { UseShellExecute = true });
        }

        #endregion

        #region Tray icon

        /// <summary>
        /// Puts the tray icon, when there is one, back to the program's normal icon while the
        /// device list is built again.
        /// </summary>
        public static void CallPrintScanHubIcon()
        {
            if (NotifyIcon.NotifyViewModel != null)
            {
                NotifyIcon.NotifyViewModel.AppInfo.IconSource = OEMString.ICON_TRAY_NORMAL;
            }
        }

        #endregion
    }
}

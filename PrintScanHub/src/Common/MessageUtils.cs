/*
 * Shows a modal message box built from the given settings and returns the chosen result, bringing
 * the application window to the front first if the main window is minimized.
 */
using DocumentDevicePortalLibrary.Common;
using PrintScanHub.View.MessageBox;

namespace PrintScanHub.Common
{
    public class MessageUtils
    {
        public static Enum.MSG_RESULT ShowMessage(MessageBoxSettings Settings)
        {
            Enum.MSG_RESULT result = Enum.MSG_RESULT.NO;
            MessageBoxEx mbox = new MessageBoxEx(Settings);
            // Without an owner the box is never shown and NO is returned.
            if (mbox.Owner != null)
            {
                if (mbox.Owner is MainWindow && mbox.Owner.WindowState == System.Windows.WindowState.Minimized)
                {
                    Utilities.ShowWindowTopmost();
                }

                mbox.ShowDialog();
                result = mbox.MessageResult;
            }
            
            return result;
        }
    }
}

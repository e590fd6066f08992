using PrintScanHub.Enum;
using PrintScanHub.View.MessageBox;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace PrintScanHub.Common
{
    /// <summary>
    /// Tells the user when loading the device list takes too long: the message shows once the
    /// timeout has passed without Cancel.
    /// </summary>
    public class MessageLoadingDevice
    {
        /// <summary>
        /// Milliseconds that loading may take before the message shows.
        /// </summary>
        private const int TIMEOUT = 30000;

        private CancellationTokenSource m_CancelSource = new CancellationTokenSource();
        private MessageBoxEx m_Message;

        /// <summary>
        /// Starts the timeout.
        /// </summary>
        public void ShowMessageTimeout()
        {
            CancellationToken token = m_CancelSource.Token;
            Task.Delay(TIMEOUT, token).ContinueWith(task =>
            {
                if (task.IsCanceled)
                {
                    return;
                }

                Utilities.RunInUiThreadSync(() =>
                {
                    if (token.IsCancellationRequested || SwitchPages.MWindow == null)
                    {
                        return;
                    }

                    m_Message = new MessageBoxEx(new MessageBoxSettings()
                    {
                        MessageType = MSG_TYPE.OK,
                        MessageHeader = MSG_HEADER.WARNING,
                        MessageContent = Properties.Resources.MSG_LOADING_TAKE_TIMES,
                        ShowProcessing = Visibility.Collapsed,
                        ShowIconSource = Visibility.Visible,
                        ParentWindow = SwitchPages.MWindow
                    });
                    m_Message.Show();
                });
            });
        }

        /// <summary>
        /// Loading has ended: stops the timeout and closes the message if it shows.
        /// </summary>
        public void Cancel()
        {
            m_CancelSource.Cancel();
            if (m_Message != null)
            {
                Utilities.RunInUiThreadSync(() =>
                {
                    m_Message.Close();
                });
            }
        }
    }
}

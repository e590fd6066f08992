using PrintScanHub.Common;
using PrintScanHub.Enum;
using PrintScanHub.OEM;
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace PrintScanHub.View.MessageBox
{
    /// <summary>
    /// The program's message window: a header with its icon, the message, and one or two buttons
    /// after MessageBoxSettings.MessageType. MessageResult tells which button closed it.
    /// </summary>
    public partial class MessageBoxEx : Window
    {
        #region Properties

        /// <summary>
        /// NO until a button closes the window.
        /// </summary>
        public MSG_RESULT MessageResult { get; private set; }

        /// <summary>
        /// Run by the button of a CANCEL box instead of closing it; the caller then closes the box.
        /// </summary>
        public System.Action actionStop;

        /// <summary>
        /// Stays at the enum default for one-button types; it is never read there because the left
        /// button stays collapsed.
        /// </summary>
        private MSG_RESULT m_LeftResult;
        private MSG_RESULT m_RightResult;
        private MSG_TYPE m_MessageType;

        #endregion

        /// <summary>
        /// Every result and button field is set here before the window can be shown.
        /// </summary>
        public MessageBoxEx(MessageBoxSettings settings)
        {
            InitializeComponent();

            if (Constants.IsSupportRTL)
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }

            // Closing from the title bar or RequestClose leaves this value, so a caller sees NO
            // even for an OK-only box.
            MessageResult = MSG_RESULT.NO;
            Owner = settings.ParentWindow;
            m_MessageType = settings.MessageType;

            SetHeader(settings.MessageHeader, settings.CustomHeader);
            tbMsgContent.Content = settings.MessageContent;
            imgIcon.Visibility = settings.ShowIconSource;
            prgProcessing.Visibility = settings.ShowProcessing;
            prgBar.Visibility = settings.isShowProgressBar ? Visibility.Visible : Visibility.Collapsed;
            SetButtons(settings.MessageType);
        }

        #region Methods

        /// <summary>
        /// Closes the window from any thread.
        /// </summary>
        public void RequestClose()
        {
            // Invoke blocks the calling thread until the window has closed on its own thread.
            Dispatcher.Invoke(() => Close());
        }

        private void SetHeader(MSG_HEADER header, string customHeader)
        {
            // INFO and CUSTOM keep the info icon. A header not listed leaves Title unchanged and
            // shows the info icon.
            string icon = OEMString.ICON_MESSAGE_INFO;
            switch (header)
            {
                case MSG_HEADER.INFO:
                    Title = Properties.Resources.MSG_TITLE_INFO;
                    break;
                case MSG_HEADER.WARNING:
                    Title = Properties.Resources.MSG_TITLE_WARNING;
                    icon = OEMString.ICON_MESSAGE_WARNING;
                    break;
                case MSG_HEADER.ERROR:
                    Title = Properties.Resources.MSG_TITLE_ERROR;
                    icon = OEMString.ICON_MESSAGE_ERROR;
                    break;
                case MSG_HEADER.CONFIRM:
                    Title = Properties.Resources.MSG_TITLE_CONFIRM;
                    icon = OEMString.ICON_MESSAGE_WARNING;
                    break;
                case MSG_HEADER.CUSTOM:
                    Title = customHeader;
                    break;
            }
            // new Uri(string) needs an absolute URI; a relative icon path throws
            // UriFormatException from the constructor.
            imgIcon.Source = new BitmapImage(new Uri(icon));
        }

        private void SetButtons(MSG_TYPE type)
        {
            // Collapsed first so that only the two-button types show it. The right button's
            // visibility is never changed here.
            btnLeft.Visibility = Visibility.Collapsed;
            // A type not listed keeps the right button's XAML text, and its result stays at the
            // enum default.
            switch (type)
            {
                case MSG_TYPE.OK:
                case MSG_TYPE.CLOSE:
                    SetButton(false, Properties.Resources.UID_OK, MSG_RESULT.OK);
                    break;
                case MSG_TYPE.OK_Cancel:
                    SetButton(true, Properties.Resources.UID_OK, MSG_RESULT.OK);
                    SetButton(false, Properties.Resources.UID_APPSETTINGS_CANCEL, MSG_RESULT.CANCEL);
                    break;
                case MSG_TYPE.YES_NO:
                    SetButton(true, Properties.Resources.UID_YES, MSG_RESULT.YES);
                    SetButton(false, Properties.Resources.UID_NO, MSG_RESULT.NO);
                    break;
                case MSG_TYPE.CANCEL:
                    SetButton(false, Properties.Resources.UID_APPSETTINGS_CANCEL, MSG_RESULT.CANCEL);
                    break;
            }
        }

        private void SetButton(bool left, string text, MSG_RESULT result)
        {
            if (left)
            {
                btnLeft.Content = text;
                btnLeft.Visibility = Visibility.Visible;
                m_LeftResult = result;
            }
            else
            {
                btnRight.Content = text;
                m_RightResult = result;
            }
        }

        #endregion

        #region Events

        private void btnLeft_Click(object sender, RoutedEventArgs e)
        {
            MessageResult = m_LeftResult;
            Close();
        }

        private void btnRight_Click(object sender, RoutedEventArgs e)
        {
            // With a stop action, MessageResult stays NO and the window stays open until the
            // caller closes it.
            if (m_MessageType == MSG_TYPE.CANCEL && actionStop != null)
            {
                actionStop();
                return;
            }
            MessageResult = m_RightResult;
            Close();
        }

        #endregion
    }
}

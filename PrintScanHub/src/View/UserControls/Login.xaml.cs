/*
 * Sets up the login window: it mirrors the layout for right-to-left languages, makes the main
 * window its owner, and sends every close through the shared dialog teardown.
 */
using System.ComponentModel;
using System.Windows;

using PrintScanHub.Common;

namespace PrintScanHub.View.UserControls
{
    /// <summary>
    /// Login.xaml 的互動邏輯
    /// </summary>
    public partial class Login
    {
        /// <summary>
        /// constructor
        /// </summary>
        public Login()
        {
            this.InitializeComponent();
            if (Constants.IsSupportRTL == true)
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }

            this.Owner = SwitchPages.MWindow;

            // Each close of this instance, from any source, runs SwitchPages.CloseWindowDialog.
            this.Closing += new CancelEventHandler(this.Login_Closing);
        }

        private void Login_Closing(object sender, CancelEventArgs e)
        {
            SwitchPages.CloseWindowDialog(this);
        }
    }
}

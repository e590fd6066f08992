using System;
using System.Reflection;
using System.ComponentModel;
using System.Windows;
using Visibility = System.Windows.Visibility;
using System.Windows.Input;
using NetAccessLibrary;
using DocumentDevicePortalLibrary.Common;
using PrintScanHub.Common;

namespace PrintScanHub.View.MessageBox
{
    /// <summary>
    /// Interaction logic for VersionInfo.xaml
    /// </summary>
    public partial class VersionInfo : MahApps.Metro.Controls.MetroWindow
    {
        private string CopyRight = string.Empty;
        private string Version = string.Empty;
        public VersionInfo()
        {
            InitializeComponent();
            this.Owner = SwitchPages.MWindow;
            this.Closing += VersionInfo_Closing;
            if (Constants.IsSupportRTL)
            {
                this.FlowDirection = FlowDirection.RightToLeft;
                this.img_About.Visibility = Visibility.Hidden;
                this.tb_CopyRight.FlowDirection = FlowDirection.LeftToRight;
                this.tb_CopyRight.HorizontalAlignment = HorizontalAlignment.Left;
            }
            else
            {
                this.img_About_rtl.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Closing is passed to SwitchPages.CloseWindowDialog rather than handled here.
        /// </summary>
        private void VersionInfo_Closing(object sender, CancelEventArgs e)
        {
            SwitchPages.CloseWindowDialog(this);
        }

        /// <summary>
        /// Get information values from Attibute
        /// </summary>
        /// <returns></returns>
        private bool LoadAssemblyInfo()
        {
            try
            {
                string coppr = Utilities.GetAssemblyAttribute<AssemblyCopyrightAttribute>(a => a.Copyright);
                // Convert.ToString gives an empty string for a null version, so the check below
                // keeps the empty default.
                string version = Convert.ToString(Assembly.GetExecutingAssembly().GetName().Version);
                // An empty attribute value leaves the field at string.Empty instead of overwriting
                // it.
                if (!string.IsNullOrEmpty(coppr))
                {
                    CopyRight = coppr;
                }
                if (!string.IsNullOrEmpty(version))
                {
                    Version = version;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception is logged and false is returned, so the Loaded handler skips
                // updating the text blocks.
                Logger.WriteError(ex);
                return false;
            }
        }

        /// <summary>
        /// Initial Dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // On failure tb_CopyRight and run_Version_assembly keep their XAML content.
            if (LoadAssemblyInfo())
            {
                this.tb_CopyRight.Text = CopyRight;
                this.run_Version_assembly.Text = Version;
            }
            this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next)); // move off of the title bar
        }
    }
}

/*
 * Looks up localized resource strings by key and shows each one in a message box, with the key as
 * the header. The Find button resolves the typed key through the Resources manager for
 * Resources.Culture and logs any exception. When the window closes with the text "ALL", it
 * reflects over every public static string property of Resources and shows one OK box per
 * property. Alt+F4 is intercepted so the window closes through SwitchPages.CloseWindowDialog.
 */
using DocumentDevicePortalLibrary.Common;
using PrintScanHub.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using Visibility = System.Windows.Visibility;
using System.Windows.Input;

namespace PrintScanHub.View.UserControls
{
    /// <summary>
    /// Interaction logic for ShowMessage.xaml
    /// </summary>
    public partial class ShowMessage : MahApps.Metro.Controls.MetroWindow
    {
        public ShowMessage()
        {
            InitializeComponent();
            Owner = SwitchPages.MWindow;
            Closing += ShowMessage_Closing;
            if (Constants.IsSupportRTL)
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
        }

        void ShowMessage_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The dialog is closed first, so any "ALL" message boxes appear after the close call
            // returns.
            SwitchPages.CloseWindowDialog(this);

            if (tbx_inputMessID.Text == "ALL")
            {
                // Filtering on string type leaves out non-string members of the generated
                // Resources class, such as ResourceManager and Culture.
                IEnumerable<PropertyInfo> propertyInfos = typeof(PrintScanHub.Properties.Resources).GetProperties(BindingFlags.Static | BindingFlags.Public).Where(f => f.PropertyType.Equals(typeof(string)));
                foreach (var property in propertyInfos)
                {
                    // For a static property the target passed to GetValue is ignored, so passing
                    // the Type object works.
                    string propertyValue = property.GetValue(typeof(PrintScanHub.Properties.Resources)).ToString();
                    MessageUtils.ShowMessage(new MessageBoxSettings
                    {
                        MessageType = Enum.MSG_TYPE.OK,
                        MessageHeader = Enum.MSG_HEADER.CUSTOM,
                        CustomHeader = property.Name,
                        MessageContent = propertyValue,
                        ShowProcessing = Visibility.Collapsed,
                        ShowIconSource = Visibility.Collapsed,
                        ParentWindow = this
                    });
                }
            }
        }
        private void btn_FindMessID_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty key shows nothing. ResourceManager.GetString returns null for an
                // unknown key, so such a box has a header but no content.
                if (!string.IsNullOrEmpty(tbx_inputMessID.Text))
                {
                    MessageUtils.ShowMessage(new MessageBoxSettings
                    {
                        MessageType = Enum.MSG_TYPE.OK,
                        MessageHeader = Enum.MSG_HEADER.CUSTOM,
                        CustomHeader = tbx_inputMessID.Text,
                        MessageContent = PrintScanHub.Properties.Resources.ResourceManager.GetString(tbx_inputMessID.Text, PrintScanHub.Properties.Resources.Culture),
                        ShowProcessing = Visibility.Collapsed,
                        ShowIconSource = Visibility.Collapsed,
                        ParentWindow = this
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Moves keyboard focus to the next focusable element once the window has loaded.
            this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            // Alt+F4 arrives as Key.System with F4 in SystemKey. Marking it handled stops further
            // processing of the key after the close through SwitchPages.
            if (e.Key == Key.System && e.SystemKey == Key.F4)
            {
                SwitchPages.CloseWindowDialog(this);

                e.Handled = true;
            }
        }
    }
}

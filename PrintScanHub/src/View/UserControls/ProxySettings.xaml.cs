/*
 * A modal proxy login window that collects a user name, a password and a remember flag for the
 * shared Proxy instance. OK is enabled only while both fields are non-empty. OK copies the values
 * into Proxy.Instance, sets MessageResult to OK and closes. Cancel and Escape set MessageResult to
 * CANCEL and close. Every close runs ProxySettings_Closing. If a previous window exists, that
 * handler turns the main view back on and hides that window's overlay, but only when no window
 * named MessageBox is open and no browser dialog is flagged. Callers read MessageResult after the
 * window closes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

using PrintScanHub.Common;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using MahApps.Metro.Controls;

namespace PrintScanHub.View.UserControls
{
    /// <summary>
    /// ProxySettings.xaml 的互動邏輯
    /// </summary>
    public partial class ProxySettings : MetroWindow
    {
        #region valiable

        /// <summary>
        /// message result 
        /// </summary>
        public Enum.MSG_RESULT MessageResult = Enum.MSG_RESULT.CANCEL;

        /// <summary>
        /// True while the user name box has at least one character, untrimmed.
        /// </summary>
        private bool m_isIDText;
        /// <summary>
        /// True while the password box is non-empty. OK is enabled only when this flag and
        /// m_isIDText are both true.
        /// </summary>
        private bool m_isPassText;
        /// <summary>
        /// Holds SwitchPages.PreviousWindow even when that window was not made owner. Closing
        /// checks it only for null.
        /// </summary>
        private MetroWindow CurrentOwner;

        /// <summary>
        /// The shared proxy singleton that OK writes into.
        /// </summary>
        private Proxy m_proxy = Proxy.Instance;
        #endregion valiable

        #region constractor

        /// <summary>
        /// constracture
        /// </summary>
        public ProxySettings()
        {
            try
            {
                InitializeComponent();

                if (Constants.IsSupportRTL == true)
                {
                    this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                }

                CurrentOwner = SwitchPages.PreviousWindow;
                // The previous window becomes owner, with an overlay shown on it, unless it is
                // null, untitled, or titled MSG_CLOSE_UP. In those cases the main window becomes
                // owner instead.
                if (CurrentOwner != null && !String.IsNullOrEmpty(CurrentOwner.Title) && !CurrentOwner.Title.Equals(Properties.Resources.MSG_CLOSE_UP))
                {
                    CurrentOwner.ShowOverlayAsync();
                    Owner = CurrentOwner;
                }
                else
                {
                    this.Owner = SwitchPages.MWindow;

                }
                this.Closing += new CancelEventHandler(this.ProxySettings_Closing);
                this.KeyDown += new KeyEventHandler(this.ProxySettings_KeyDown);
                this.tbx_username.Focus();
                // OK starts disabled because neither field has text yet.
                this.btnOk.IsEnabled = false;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }
        #endregion constractor

        #region function
        /// <summary>
        /// window event handler to make sure window enable is returned
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProxySettings_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape behaves exactly like the Cancel button.
            if (e.Key == Key.Escape)
            {
                this.CancelClick();
            }

            //Pressing enter with empty username or password will trigger exception code
            if(e.Key == Key.Return && !string.IsNullOrEmpty(tbx_username.Text.Trim()) && !string.IsNullOrEmpty(tbx_Pass.Password))
            {
                this.OKClick();
            }

            // Alt+F4 arrives as Key.System with SystemKey F4. It closes through the shared helper
            // and is marked handled.
            if (e.Key == Key.System && e.SystemKey == Key.F4)
            {
                PrintScanHub.Common.SwitchPages.CloseWindowDialog(this);
                e.Handled = true;
            }
        }

        /// <summary>
        /// OK処理
        /// </summary>
        private void OKClick()
        {
            try
            {
                // The user name is stored untrimmed, as typed.
                m_proxy.UserName = this.tbx_username.Text;
                m_proxy.PassWord = this.tbx_Pass.Password;
                // An indeterminate checkbox (null) is stored as false.
                m_proxy.ProxyRemember = this.cbx_Remember.IsChecked ?? false;

                this.MessageResult = Enum.MSG_RESULT.OK;
                // Close raises Closing, so ProxySettings_Closing runs after MessageResult is
                // already OK.
                this.Dispatcher.Invoke(new System.Windows.Forms.MethodInvoker(this.Close));
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// キャンセル処理
        /// </summary>
        private void CancelClick()
        {
            try
            {
                // Sets the result before closing so the caller sees CANCEL.
                this.MessageResult = Enum.MSG_RESULT.CANCEL;
                this.Dispatcher.Invoke(new System.Windows.Forms.MethodInvoker(this.Close));
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// ウインドウを閉じるとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProxySettings_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (CurrentOwner != null)
                {
                    int countLoginWindow = 0;                   
                    string MyWindow = "MessageBox";
                    // The main view is turned back on whenever there is a previous window, even
                    // when its overlay is kept.
                    SwitchPages.mainWindowViewModel.IsEnableMain = true;
                    WindowCollection CheckWindows = System.Windows.Application.Current.Windows;
                    // Counts open windows named MessageBox, ignoring case. Any match, or a flagged
                    // browser dialog, leaves the previous window's overlay up.
                    foreach (Window checkWindow in CheckWindows)
                    {
                        if (checkWindow != null && checkWindow.Name.ToUpperInvariant().Equals(MyWindow.ToUpperInvariant()))
                        {
                            countLoginWindow += 1;
                        }
                    }
                    if (countLoginWindow == 0 && !SwitchPages.BrowserDialog)
                    {
                        CurrentOwner.HideOverlayAsync();
                    }
                }

                // Runs on every close path: OK, Cancel, Escape, Alt+F4 and the window's own close
                // button.
                PrintScanHub.Common.SwitchPages.CloseWindowDialog(this);
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }

        }
        #endregion function

        #region event handler
        /// <summary>
        /// CancelボタンのClickイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.CancelClick();
        }



        /// <summary>
        /// OKボタンのClickイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.OKClick();
        }

        /// <summary>
        /// check length of account
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbx_username_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Tracks only whether the box is empty; spaces count as text.
            if (this.tbx_username.Text.Length > 0)
            {
                this.m_isIDText = true;
            }
            else
            {
                this.m_isIDText = false;
            }
            this.IsEnableBtnOKProxy();
        }

        private void IsEnableBtnOKProxy()
        {
            try
            {
                if (m_isIDText && m_isPassText)
                {
                    // BeginInvoke queues the change, so the button state updates after the current
                    // input event finishes.
                    this.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        this.btnOk.IsEnabled = true;
                    }));
                }
                else
                {
                    this.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        this.btnOk.IsEnabled = false;
                    }));
                    return;
                }
            }
            catch(Exception ex)
            {
                Logger.WriteError(ex);
            }
        }


        /// <summary>
        /// check length of password
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbx_Pass_PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            // Mirrors the user name check for the password box, then rechecks whether OK can be
            // enabled.
            if (this.tbx_Pass.Password.Length > 0)
            {
                this.m_isPassText = true;
            }
            else
            {
                this.m_isPassText = false;
            }
            this.IsEnableBtnOKProxy();
        }
        #endregion event handler
    }
}

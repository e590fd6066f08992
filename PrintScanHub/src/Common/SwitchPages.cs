/*
 * Keeps the main window, its view model, the inner-page templates and the last shown dialog as
 * static shared state, and uses them to navigate the main frame and to show or close modal
 * MetroWindow dialogs over an overlay. MWindow, mainWindowViewModel, Template and TitleTemplate
 * should be assigned before navigation. While MWindow is null, the navigation and dialog methods
 * return without doing anything. ShowWindowDialog raises the overlay and records the dialog.
 * CloseWindowDialog lowers the overlay only when IsNeedHideOverlay allows it. Exceptions in these
 * methods are logged, not rethrown.
 */
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.ViewModel;
using MahApps.Metro.Controls;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Visibility = System.Windows.Visibility;

namespace PrintScanHub.Common
{
    class SwitchPages
    {
        #region Properties
        public static Page LastPage { get; set; }
        public static MainWindow MWindow { get; set; }
        public static MainWindowViewModel mainWindowViewModel;
        public static MetroWindow PreviousWindow { get; set; }

        public static ControlTemplate Template;
        public static DataTemplate TitleTemplate;

        /// <summary>
        /// True only when the main window exists, its header is visible and no overlay covers it;
        /// any exception during these checks also yields false.
        /// </summary>
        public static bool IsMainWindow
        {
            get
            {
                try
                {
                    if (MWindow == null)
                        return false;
                    if (MWindow.UCtr_Header.Visibility == Visibility.Collapsed)
                        return false;
                    if (MWindow.IsOverlayVisible())
                        return false;

                    return true;
                }
                catch { return false; }
            }
        }

        /// <summary>
        /// While true, IsNeedHideOverlay returns false whatever the window count, so closing a
        /// dialog leaves the overlay up.
        /// </summary>
        public static bool BrowserDialog = false;

        #endregion

        #region NavigatePage
        public static void NavigatePage(Page page)
        {
            try
            {
                if (MWindow != null && page != null)
                {
                    MWindow.MainFrame.Navigate(page);

                    LastPage = page;

                    // A page whose Title differs from the window's Name switches the window to the
                    // inner-page chrome: header hidden, stored templates applied and an 88-unit
                    // title bar. A null Title throws here after the frame has already navigated,
                    // and the catch logs it.
                    if (!page.Title.Equals(MWindow.Name))
                    {
                        MWindow.UCtr_Header.Visibility = Visibility.Collapsed;
                        MWindow.Template = Template;
                        MWindow.TitleTemplate = TitleTemplate;
                        MWindow.TitlebarHeight = 88;
                        mainWindowViewModel.Foreground = Constants.BG_COLOR_WHITE;
                        
                    }

                    // The help icon is hidden on every navigation, whether or not the chrome
                    // changed.
                    MWindow.wp_IconHelp.Visibility = Visibility.Collapsed;

                    MWindow.UpdateLayout();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }
        #endregion

        #region ShowWindowDialog
        public async static Task ShowWindowDialog(MetroWindow metroWindow)
        {
            try
            {
                if (MWindow == null)
                    return;

                Utilities.ReleaseMouseCapture();

                // ShowDialog blocks inside this dispatcher callback, so the awaited operation
                // completes only after the dialog has closed; the overlay call itself is not
                // awaited.
                await MWindow.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (MWindow.WindowState == WindowState.Minimized)
                    {
                        MWindow.WindowState = WindowState.Normal;
                    }

                    MWindow.ShowOverlayAsync();

                    // Windows whose Name contains PROXYWINDOW are shown but not remembered, so
                    // PreviousWindow keeps the earlier dialog.
                    if (!metroWindow.Name.Contains("PROXYWINDOW"))
                        PreviousWindow = metroWindow;

                    metroWindow.ShowDialog();
                }));
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }
        #endregion

        #region CloseWindowDialog
        public static void CloseWindowDialog(MetroWindow metroWindow)
        {
            try
            {
                if (MWindow == null)
                    return;

                if (IsNeedHideOverlay())
                {
                    MWindow.HideOverlayAsync();
                }

                // The remembered dialog gets the close-up title before it closes; PreviousWindow
                // still references it afterwards.
                if (PreviousWindow != null && metroWindow == PreviousWindow)
                {
                    PreviousWindow.Title = Properties.Resources.MSG_CLOSE_UP;
                }

                metroWindow.Close();

                GC.Collect();
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        public static bool IsNeedHideOverlay()
        {
            int overlayW = 0;
            var allWindows = Application.Current.Windows;

            foreach (var allWindow in allWindows)
            {
                var childWindow = (Window) allWindow;
                // Main page and glow windows are excluded by a case-insensitive name match. The
                // dialog being closed is still open and counted. For example, the main page plus
                // one dialog gives 1, so the overlay is hidden. Two stacked dialogs give 2, so the
                // overlay stays up.
                if (childWindow != null && !childWindow.Name.ToUpperInvariant().Contains("MAINPAGE") && !childWindow.Name.ToUpperInvariant().Contains("GLOWWINDOW"))
                {
                    overlayW++;
                }
            }
            return overlayW < 2 && !BrowserDialog;
        }
        #endregion
    }
}

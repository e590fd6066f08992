/*
 * Supplies the commands for showing the main window and exiting the application, plus the dialogs
 * they raise. Showing the window brings it to the top, and when another view is active and the app
 * is in use, it also shows an info message that closes itself. Exiting first asks the user to
 * confirm if no scan cancellation was requested, and refuses while a save runs; after that it ends
 * the process. The TaskShowMessage field keeps the info message from showing twice, and the
 * DialogConfirm field does the same for confirmation dialogs.
 */
using PrintScanHub.Enum;
using DocumentDevicePortalLibrary;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.ViewModel;
using DocumentDevicePortalLibrary.ViewModel.PullScan;
using PrintScanHub.Assets.Style.Common;
using PrintScanHub.Controller.PullScan;
using PrintScanHub.Properties;
using PrintScanHub.View;
using PrintScanHub.View.MessageBox;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Utilities = PrintScanHub.Common.Utilities;
using Visibility = System.Windows.Visibility;

namespace PrintScanHub.Common
{
    public class WindowCommand : IWindowCommand, IDisposable
    {
        /// <summary>
        /// Static, so one subscription covers every instance; it is raised with null sender and
        /// args when there is no main window to show.
        /// </summary>
        public static event EventHandler EventCloseWindow;

        /// <summary>
        /// Non-null while a confirmation dialog opened by ShowMessage(MessageBoxSettings) is open
        /// in the exit command, which then ignores further invocations.
        /// </summary>
        public MessageBoxEx DialogConfirm;
        /// <summary>
        /// Holds the task showing the timed info message; while it is not completed, ShowMessage()
        /// returns at once.
        /// </summary>
        public Task TaskShowMessage = null;
        #region IWindowCommand Members

        public void ShowMessage()
        {
            if (TaskShowMessage != null && !TaskShowMessage.IsCompleted)
            {
                return;
            }

            // The task is never scheduled; RunSynchronously below runs it on the calling thread,
            // so the modal dialog blocks the caller until it closes.
            TaskShowMessage = new Task(() =>
            {
                var dialogConfirm = new MessageBoxEx(new MessageBoxSettings()
                {
                    MessageType = MSG_TYPE.CLOSE,
                    MessageHeader = MSG_HEADER.INFO,
                    MessageContent = Resources.MSG_RETURN_MAINVIEW,
                    ShowProcessing = Visibility.Collapsed,
                    ShowIconSource = Visibility.Visible,
                    ParentWindow = SwitchPages.MWindow,

                });

                // Runs on the thread pool so the countdown goes on while ShowDialog blocks; after
                // 5000 ms the dialog is closed on the UI thread.
                Task.Run(async () =>
                {
                    await Task.Delay(5000);

                    if (dialogConfirm != null)
                    {
                        Utilities.RunInUiThreadSync(() =>
                        {
                            dialogConfirm.Close();
                        });
                        // Clearing the field lets the next call pass the guard at the top.
                        TaskShowMessage = null;
                    }
                });

                dialogConfirm.ShowDialog();
            });

            TaskShowMessage.RunSynchronously();
        }

        public ICommand ShowWindowCommand()
        {
            return new DelegateCommand()
            {
                CommandAction = () =>
                {
                    ShowWindowTopPriority();

                    if (IsNeedShowMessage())
                    {
                        ShowMessage();
                    }

                    Utilities.TrySetForegroundTopWindow();
                }
            };
        }

        /// <summary>
        /// With no main window it only raises EventCloseWindow, leaving the action to its handlers.
        /// </summary>
        public void ShowWindowTopPriority()
        {
            if (SwitchPages.MWindow == null)
            {
                if (EventCloseWindow != null)
                {
                    EventCloseWindow(null, null);
                }
            }
            else
            {
                Utilities.ShowWindowTopmost();
            }
        }

        public bool IsNeedShowMessage()
        {
            // True only when a view other than the main one is shown, the notify view model
            // exists, and the status is IN_USED or the user-check flag is set.
            if (!SwitchPages.IsMainWindow)
            {
                if (NotifyIcon.NotifyViewModel != null)
                {
                    if (NotifyIcon.NotifyViewModel.AppInfo.NotifyStatus == NotifyStatus.IN_USED || NotifyIcon.NotifyViewModel.AppInfo.BUserNeedCheck)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Builds the same action as ShowWindowCommand.
        /// </summary>
        public ICommand ShowWindowWithWarningCommand()
        {
            return new DelegateCommand()
            {
                CommandAction = () =>
                {
                    ShowWindowTopPriority();

                    if (IsNeedShowMessage())
                    {
                        ShowMessage();
                    }

                    Utilities.TrySetForegroundTopWindow();
                }
            };
        }

        public ICommand ExitApplicationCommand()
        {
            return new DelegateCommand()
            {
                CommandAction = () =>
                {

                    // Confirmation is asked only when no scan cancellation has been requested;
                    // once the user agrees the flag is set, so a later invocation skips this
                    // block.
                    if (ScanViewModel.m_ReqCancelScanning == false)
                    {
                        if (DialogConfirm != null)
                        {
                            return;
                        }

                        Utilities.ShowWindowTopmost();
                        MSG_RESULT confirmResult = ShowMessage(new MessageBoxSettings()
                        {
                            MessageType = MSG_TYPE.YES_NO,
                            MessageHeader = MSG_HEADER.WARNING,
                            MessageContent = Resources.MSG_SCAN_EXIT_APP_WHILE_SCANING,
                            ShowProcessing = Visibility.Collapsed,
                            ShowIconSource = Visibility.Visible,
                            ParentWindow = SwitchPages.MWindow,
                        }
                        );
                        // Cleared right after the modal dialog returns, so later invocations can
                        // open a dialog again.
                        DialogConfirm = null;
                        // ShowMessage(MessageBoxSettings) also yields NO when the dialog had no
                        // owner and was not shown, so the exit is cancelled then too.
                        if (confirmResult == MSG_RESULT.NO)
                        {
                            return;
                        }

                        ScanViewModel.m_ReqCancelScanning = true;

                        // cancel scaning to close application
                        Scan scanView = SwitchPages.MWindow.MainFrame.Content as Scan;
                        // Only when the frame currently shows the Scan page; execution then goes
                        // on to the saving check and the process kill.
                        if (scanView != null)
                        {
                            scanView.RequestCloseApp();
                        }
                    }

                    if (SaveCtrl.IsSaving)
                    {
                        if (DialogConfirm != null)
                        {
                            return;
                        }

                        Utilities.ShowWindowTopmost();
                        Logger.WriteError("Show message progress when close app when is saving");

                        var preState = Utilities.progressDialog.btnRight.IsEnabled;
                        MSG_RESULT confirmResult = ShowMessage(new MessageBoxSettings()
                        {
                            MessageType = MSG_TYPE.OK,
                            MessageHeader = MSG_HEADER.WARNING,
                            MessageContent = Resources.UID_SHUTDOWN_APP_WHILE_SAVING,
                            ShowProcessing = Visibility.Collapsed,
                            ShowIconSource = Visibility.Visible,
                            ParentWindow = SwitchPages.MWindow,
                        }
                        );
                        DialogConfirm = null;
                        // Exit is abandoned while saving; the user must run the command again
                        // after the save ends.
                        return;
                    }

                    if (App.appNotifyMgr != null)
                    {
                        App.appNotifyMgr.Dispose();
                    }

                    Process currentProcess = Process.GetCurrentProcess();
                    if (currentProcess != null)
                    {
                        // Kill ends the process at once, without the normal application shutdown.
                        currentProcess.Kill();
                    }
                }
            };
        }

        /// <summary>
        /// Returns NO unless the dialog has an owner, in which case it is shown modally and its
        /// result returned.
        /// </summary>
        public MSG_RESULT ShowMessage(MessageBoxSettings Settings)
        {
            MSG_RESULT result = MSG_RESULT.NO;

            DialogConfirm = new MessageBoxEx(Settings);
            if (DialogConfirm.Owner != null)
            {
                DialogConfirm.ShowDialog();
                result = DialogConfirm.MessageResult;
            }

            return result;
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this); // if exists finalize 
        }

        /// <summary>
        /// Only tasks in a final state are disposed, because Task.Dispose throws for a task that
        /// has not completed; an unfinished task is left in the field.
        /// </summary>
        protected virtual void Dispose(bool dispose)
        {
            if (this.TaskShowMessage != null)
            {
                if (this.TaskShowMessage.Status == TaskStatus.RanToCompletion || this.TaskShowMessage.Status == TaskStatus.Faulted || this.TaskShowMessage.Status == TaskStatus.Canceled)
                {
                    this.TaskShowMessage.Dispose();
                    this.TaskShowMessage = null;
                }
            }
        }

        #endregion
    }
}

/*
 * A modal folder picker for one cloud service: it lists that service's containers and documents,
 * and lets the user go down by double-click, go up, and confirm or cancel. The chosen path is kept
 * as a chain of DirectoryOnCloud nodes that starts at Cloud.CurrentDirectory, with each node's
 * CurrentDirectory pointing to the next level. m_ParentDirectoryOnCloud holds the last node, the
 * folder whose children are on screen. Each listing runs on a pool thread through GetContainers
 * with the shared cancellation token, locks the UI while it runs, sorts the result and refills
 * both the node's child list and the bound ListDirectory. On load the incoming chain is
 * snapshotted, and on any close without a true DialogResult that snapshot is put back.
 */
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.CloudService;
using DocumentDevicePortalLibrary.ViewModel.CloudService;
using PrintScanHub.Common;
using MahApps.Metro.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PrintScanHub.Controller.CloudAccess;

namespace PrintScanHub.View.UserControls
{
    public partial class BrowseCloudService : MetroWindow, IDisposable
    {
        /// <summary>
        /// Passed to every GetContainers call. Closing cancels it and nothing creates a new one, so
        /// it covers the dialog's whole lifetime; Dispose releases it.
        /// </summary>
        private CancellationTokenSource m_CancelRequest = new CancellationTokenSource();
        private BrowseCloudViewModel ViewModel { get; set; }
        /// <summary>
        /// Last node of the chain hanging from Cloud.CurrentDirectory. Double-click and Select
        /// append the next node to it, and GetFolderByDirectory resets it to the folder it loads. A
        /// root listing leaves it untouched; there the chain is empty and Cloud.CurrentDirectory
        /// receives the next node instead.
        /// </summary>
        private DirectoryOnCloud m_ParentDirectoryOnCloud = null;

        public BrowseCloudService(CloudService cloud)
        {
            InitializeComponent();
            // Mirrors the whole window when the app-wide right-to-left setting is on.
            if (Constants.IsSupportRTL)
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }

            this.Owner = SwitchPages.MWindow;
            this.Closing += BrowseCloudService_Closing;

            ViewModel = new BrowseCloudViewModel(DIInstance.CloudAccess, cloud);
            this.DataContext = ViewModel;
            // Listing waits until the window is loaded, so controls such as lst_SelectFolderList
            // and its Dispatcher exist before any background task touches them.
            this.Loaded += EventLoaded;
        }

        /// <summary>
        /// Puts all containers before all documents, each group sorted by Utilities.SortData with
        /// the same key and direction. For example, [doc2, folderB, doc1, folderA] sorted by name
        /// ascending gives [folderA, folderB, doc1, doc2]. Entries whose Type is neither constant
        /// are left out of the result.
        /// </summary>
        private List<Child> SortData(List<Child> listData, SORT_TYPE type, bool isAsc)
        {
            List<Child> result = new List<Child>();
            try
            {
                List<Child> folderData = listData.Where(o => o.Type.Equals(Constants.BROWSE_FILE_CONTAINER)).ToList();
                Utilities.SortData(ref folderData, type, isAsc);

                List<Child> documentData = listData.Where(o => o.Type.Equals(Constants.BROWSE_FILE_DOCUMENT)).ToList();
                Utilities.SortData(ref documentData, type, isAsc);

                result = folderData.Concat(documentData).ToList();
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                // On any failure the caller gets the input list back in its original order, so a
                // listing still shows something.
                result = listData;
            }
            return result;
        }

        /// <summary>
        /// false disables the main UI and shows the progress indicator; true does the reverse. Each
        /// listing calls it with false at its start and with true in its finally block.
        /// </summary>
        private void LockControl(bool isEnable)
        {
            ViewModel.IsEnableMainUI = isEnable;
            ViewModel.DisplayProgress = isEnable ? DocumentDevicePortalLibrary.Common.Visibility.Hidden : DocumentDevicePortalLibrary.Common.Visibility.Visible;
        }

        private void ShowMessageError(Enum.LIEA_ERROR_CODE errorCode, string errorMessage = "")
        {
            try
            {
                // A cancelled request is only logged and never produces a message box.
                if (errorCode == Enum.LIEA_ERROR_CODE.CANCEL)
                {
                    Logger.WriteInfo(LogMessage.CLOUD_CANCEL_DISPLAY_MESSAGE, errorCode);
                    return;
                }

                // When no network interface is up, whatever code was passed is replaced, so an
                // offline failure is reported as a network error.
                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    errorCode = Enum.LIEA_ERROR_CODE.NETWORK_ERROR;
                }
                string content = Utilities.CreateLeiaErrorContent(errorCode, errorMessage);
                // If no text can be built for the code, nothing is shown to the user.
                if (!string.IsNullOrEmpty(content))
                {
                    // The box is raised on the UI thread and owned by this window, because the
                    // callers run on pool threads.
                    Utilities.RunInUiThreadSync(() =>
                    {
                        MessageUtils.ShowMessage(new MessageBoxSettings()
                        {
                            MessageType = Enum.MSG_TYPE.OK,
                            MessageHeader = Enum.MSG_HEADER.WARNING,
                            MessageContent = content,
                            ShowProcessing = System.Windows.Visibility.Collapsed,
                            ShowIconSource = System.Windows.Visibility.Visible,
                            ParentWindow = this,
                        });
                    });
                }
            }
            catch (Exception exception)
            {
                Logger.WriteError(exception);
            }
        }

        /// <summary>
        /// Walks the chain and returns the node before the last one, or null when the chain has a
        /// single node. With A→B→C: (null,A) recurses to (A,B), then to (B,C); C has no
        /// CurrentDirectory, so B is returned. With only A, the first call returns parent, which is
        /// null. directoryOnCloud itself must not be null.
        /// </summary>
        private DirectoryOnCloud GetChildDirectoryOnCloud(DirectoryOnCloud parent, DirectoryOnCloud directoryOnCloud)
        {
            if (directoryOnCloud.CurrentDirectory == null)
            {
                return parent;
            }
            else
            {
                return GetChildDirectoryOnCloud(directoryOnCloud, directoryOnCloud.CurrentDirectory);
            }
        }

        /// <summary>
        /// Runs in the background, so the caller continues before the listing finishes. When
        /// isSilent is true, failures are only logged and no warning is shown.
        /// </summary>
        private bool GetFolderByRootFolder(bool isSilent)
        {
            // The task is not awaited; the method returns before the listing starts or ends, and
            // the UI is updated from the pool thread.
            Task.Run(async () =>
            {
                try
                {
                    LockControl(false);
                    string messageStatusName = string.Empty;
                    try
                    {
                        // Lists the service's top level by asking for the fixed root container id.
                        CloudResult<ListContainer> lstClouldResult = await ViewModel.CloudAccess.CloudBridgeAccess.GetContainers(ViewModel.Cloud.ServiceInfo.Id, Constants.VALUE_CSB_ROOT_CONTAINER, m_CancelRequest);

                        if (lstClouldResult.HttpCode == System.Net.HttpStatusCode.OK)
                        {
                            ListContainer responseInfo = await lstClouldResult.ReadObject();
                            lst_SelectFolderList.Dispatcher.Invoke(() =>
                            {
                                ViewModel.ListDirectory.Clear();
                            });
                            // Emptying the service's child list and setting CurrentDirectory to
                            // null discards the whole chain, so the next double-click or Select
                            // starts a new chain at this level.
                            ViewModel.Cloud.ListDirectoryOnCloud.Clear();
                            ViewModel.Cloud.CurrentDirectory = null;

                            // Results are shown by date, oldest first, with folders before
                            // documents.
                            List<Child> resultData = SortData(responseInfo.Children, SORT_TYPE.DATE, true);
                            foreach (Child item in resultData)
                            {
                                DirectoryOnCloud directoryInfo = new DirectoryOnCloud()
                                {
                                    Id = item.Id,
                                    Name = item.Name,
                                };
                                ViewModel.Cloud.ListDirectoryOnCloud.Add(directoryInfo);
                                lst_SelectFolderList.Dispatcher.Invoke(() =>
                                {
                                    ViewModel.ListDirectory.Add(directoryInfo);
                                });
                            }

                            ViewModel.IsEnableSelectButton = true;
                            // Going up is disabled because the root has no parent.
                            ViewModel.IsEnableGoUpButton = false;
                            ViewModel.ReloadDisplayPath();

                            // The task's result is discarded, so these true/false values only end
                            // the lambda and never reach the caller.
                            return true;
                        }
                        else
                        {
                            if (!isSilent)
                                ShowMessageError(Utilities.GetLeiaErrorCode(lstClouldResult, out messageStatusName), messageStatusName);
                            return false;
                        }
                    }
                    catch (WebException wExc)
                    {
                        Logger.WriteError(wExc);

                        if (!isSilent)
                            ShowMessageError(Utilities.GetLeiaErrorCode(wExc, out messageStatusName), messageStatusName);
                        return false;
                    }
                    catch (TaskCanceledException exc)
                    {
                        // A cancelled request, for example after Closing cancels the token, shows
                        // no warning, and in silent mode it is not even logged.
                        if (!isSilent)
                            Logger.WriteError(exc);
                        return false;
                    }
                    catch (LeiaException vlex)
                    {
                        Logger.WriteError(vlex);
                        if (!isSilent)
                            ShowMessageError(vlex.ErrorCode);
                        return false;
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteError(ex);
                        if (!isSilent)
                            ShowMessageError(Enum.LIEA_ERROR_CODE.OTHER);
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    // Catches anything escaping the inner handlers, including failures of
                    // LockControl itself.
                    Logger.WriteError(ex);
                    if (!isSilent)
                        ShowMessageError(Enum.LIEA_ERROR_CODE.OTHER);

                    return false;
                }
                finally
                {
                    // Runs on every path, so the UI is re-enabled after success, failure or
                    // cancellation alike.
                    LockControl(true);
                }
            });

            // This value is fixed and does not reflect whether the listing succeeded.
            return false;
        }

        private void InitData()
        {
            // A clone of the incoming chain is kept so that Closing can restore it if the dialog
            // is dismissed without confirming.
            if (ViewModel.Cloud.CurrentDirectory != null)
            {
                ViewModel.SelectDirectoryOnCloud = ViewModel.Cloud.CurrentDirectory.Clone();
            }

            // With no stored path the dialog opens at the root; otherwise it reopens at a node
            // taken from the stored chain.
            if (ViewModel.Cloud.CurrentDirectory == null)
            {
                GetFolderByRootFolder(false);
            }
            else
            {
                DirectoryOnCloud currentDir = ViewModel.Cloud.CurrentDirectory.GetChildDirectoryOnCloud();
                GetFolderByDirectory(currentDir);
            }
        }

        private void GetFolderByDirectory(DirectoryOnCloud directory)
        {
            Task.Run(async () =>
            {
                try
                {
                    string messageStatusName = string.Empty;
                    try
                    {
                        LockControl(false);

                        // null means the first node of the chain, the one directly under the
                        // service.
                        if (directory == null)
                        {
                            directory = ViewModel.Cloud.CurrentDirectory;
                        }
                        CloudResult<ListContainer> lstClouldResult = await ViewModel.CloudAccess.CloudBridgeAccess.GetContainers(ViewModel.Cloud.ServiceInfo.Id, directory.Id, m_CancelRequest);

                        if (lstClouldResult.HttpCode == System.Net.HttpStatusCode.OK)
                        {

                            // Cuts the chain below the loaded folder. With A→B→C, loading B leaves
                            // A→B, and B becomes the node new selections are appended to.
                            directory.CurrentDirectory = null;
                            m_ParentDirectoryOnCloud = directory;

                            lst_SelectFolderList.Dispatcher.Invoke(() =>
                            {
                                ViewModel.ListDirectory.Clear();
                            });
                            // The folder's child list is rebuilt from scratch, so repeated visits
                            // do not duplicate entries.
                            directory.ListDirectoryOnCloud.Clear();

                            ListContainer responseInfo = await lstClouldResult.ReadObject();

                            List<Child> resultData = SortData(responseInfo.Children, SORT_TYPE.DATE, true);
                            foreach (Child item in resultData)
                            {
                                DirectoryOnCloud directoryInfo = new DirectoryOnCloud()
                                {
                                    Id = item.Id,
                                    Name = item.Name,
                                };

                                directory.ListDirectoryOnCloud.Add(directoryInfo);
                                lst_SelectFolderList.Dispatcher.Invoke(() =>
                                {
                                    ViewModel.ListDirectory.Add(directoryInfo);
                                });
                            }

                            // Going up is allowed because a folder below the root is displayed.
                            ViewModel.IsEnableGoUpButton = true;
                            ViewModel.IsEnableSelectButton = true;
                            ViewModel.ReloadDisplayPath();
                            return;
                        }
                        else
                        {
                            // After the warning, the root is listed with its own warnings
                            // suppressed, so only this one message appears; that listing runs in
                            // its own background task.
                            ShowMessageError(Utilities.GetLeiaErrorCode(lstClouldResult, out messageStatusName), messageStatusName);

                            if (GetFolderByRootFolder(true))
                            {
                                ViewModel.IsEnableSelectButton = true;
                            }
                            return;
                        }
                    }
                    catch (WebException wExc)
                    {
                        Logger.WriteError(wExc);
                        ShowMessageError(Utilities.GetLeiaErrorCode(wExc, out messageStatusName), messageStatusName);
                        return;
                    }
                    catch (TaskCanceledException exc)
                    {
                        // Cancellation is logged but no message is shown.
                        Logger.WriteError(exc);
                        return;
                    }
                    catch (LeiaException vlex)
                    {
                        Logger.WriteError(vlex);
                        ShowMessageError(vlex.ErrorCode);
                        return;
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteError(ex);
                        ShowMessageError(Enum.LIEA_ERROR_CODE.OTHER);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteError(ex);
                    ShowMessageError(Enum.LIEA_ERROR_CODE.OTHER);
                    return;
                }
                finally
                {
                    // The UI is re-enabled on every exit path of the task.
                    LockControl(true);
                }
            });
        }

        #region Event

        private void EventLoaded(object sender, RoutedEventArgs e)
        {
            InitData();
            // Unsubscribing means a later Loaded event does not restart the listing.
            this.Loaded -= EventLoaded;
        }

        private void BrowseCloudService_Closing(object sender, CancelEventArgs e)
        {
            // DialogResult is null when the window is closed from its title bar and false after
            // Cancel; in both cases the chain from before the dialog opened is restored.
            if (DialogResult == null || DialogResult == false)
            {
                if (ViewModel.SelectDirectoryOnCloud != null)
                {
                    // A clone is stored rather than the snapshot itself, so the snapshot stays
                    // separate from the chain that is handed back.
                    ViewModel.Cloud.CurrentDirectory = ViewModel.SelectDirectoryOnCloud.Clone();
                }
                else
                {
                    ViewModel.Cloud.CurrentDirectory = null;
                }
            }

            // Cancels any listing still running, and with it any later request made with this
            // token.
            m_CancelRequest.Cancel();
            SwitchPages.CloseWindowDialog(this);
        }

        private void lst_SelectFolderList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement originalSource = e.OriginalSource as FrameworkElement;
            FrameworkElement source = e.Source as FrameworkElement;

            // The handler only acts when the clicked element carries a different DataContext from
            // the list. An element inside an item carries the item, while the list's own
            // background carries the view model.
            if (originalSource.DataContext != source.DataContext)
            {
                Task.Run(async () =>
                {
                    try
                    {
                        string messageStatusName = string.Empty;
                        try
                        {
                            // Nothing is highlighted, so there is no folder to open.
                            if (ViewModel.CurrentDirectoryOnCloud == null)
                            {
                                return;
                            }
                            LockControl(false);

                            CloudResult<ListContainer> lstClouldResult = await ViewModel.CloudAccess.CloudBridgeAccess.GetContainers(ViewModel.Cloud.ServiceInfo.Id, ViewModel.CurrentDirectoryOnCloud.Id, m_CancelRequest);
                            if (lstClouldResult.HttpCode == System.Net.HttpStatusCode.OK)
                            {
                                DirectoryOnCloud current = ViewModel.CurrentDirectoryOnCloud;
                                // The opened item is appended to the chain only after the server
                                // answered OK, so a failed request leaves the path unchanged.
                                if (ViewModel.Cloud.CurrentDirectory == null)
                                {
                                    ViewModel.Cloud.CurrentDirectory = current;
                                }
                                else
                                {
                                    m_ParentDirectoryOnCloud.CurrentDirectory = current;
                                }

                                // The opened item becomes the displayed folder, and the next
                                // double-click or Select attaches below it.
                                m_ParentDirectoryOnCloud = current;

                                lst_SelectFolderList.Dispatcher.Invoke(() =>
                                {
                                    ViewModel.ListDirectory.Clear();
                                });

                                ListContainer responseInfo = await lstClouldResult.ReadObject();
                                List<Child> resultData = SortData(responseInfo.Children, SORT_TYPE.DATE, true);

                                foreach (Child item in resultData)
                                {
                                    DirectoryOnCloud directoryInfo = new DirectoryOnCloud()
                                    {
                                        Id = item.Id,
                                        Name = item.Name,
                                    };
                                    // New children hang under the opened node, so they stay
                                    // reachable through the chain.
                                    current.ListDirectoryOnCloud.Add(directoryInfo);
                                    lst_SelectFolderList.Dispatcher.Invoke(() =>
                                    {
                                        ViewModel.ListDirectory.Add(directoryInfo);
                                    });
                                }

                                // Going up is now allowed; the Select button state is left as it
                                // was.
                                ViewModel.IsEnableGoUpButton = true;
                                ViewModel.ReloadDisplayPath();
                            }
                            else
                            {
                                // On a non-OK answer the view and the chain stay on the previous
                                // folder.
                                ShowMessageError(Utilities.GetLeiaErrorCode(lstClouldResult, out messageStatusName), messageStatusName);
                            }
                        }
                        catch (WebException wExc)
                        {
                            Logger.WriteError(wExc);
                            ShowMessageError(Utilities.GetLeiaErrorCode(wExc, out messageStatusName), messageStatusName);
                        }
                        catch (TaskCanceledException exc)
                        {
                            Logger.WriteError(exc);
                        }
                        catch (LeiaException vlex)
                        {
                            Logger.WriteError(vlex);
                            ShowMessageError(vlex.ErrorCode);
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteError(ex);
                            ShowMessageError(Enum.LIEA_ERROR_CODE.OTHER);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteError(ex);
                        ShowMessageError(Enum.LIEA_ERROR_CODE.OTHER);
                    }
                    finally
                    {
                        LockControl(true);
                    }
                });
            }
        }

        private void btn_Up_Click(object sender, RoutedEventArgs e)
        {
            // Finds the node above the displayed folder. With A→B→C it reloads B and cuts C off;
            // with a chain of only A it falls back to the root.
            DirectoryOnCloud child = GetChildDirectoryOnCloud(null, ViewModel.Cloud.CurrentDirectory);
            if (child != null)
            {
                GetFolderByDirectory(child);
            }
            else
            {
                GetFolderByRootFolder(false);
            }
        }

        private void btn_Select_Click(object sender, RoutedEventArgs e)
        {
            // A highlighted item is appended to the chain without listing its contents, so
            // confirming picks that item instead of the displayed folder.
            if (ViewModel.CurrentDirectoryOnCloud != null)
            {
                DirectoryOnCloud current = ViewModel.CurrentDirectoryOnCloud;
                if (ViewModel.Cloud.CurrentDirectory == null)
                {
                    ViewModel.Cloud.CurrentDirectory = current;
                }
                else
                {
                    m_ParentDirectoryOnCloud.CurrentDirectory = current;
                }
                m_ParentDirectoryOnCloud = current;
                ViewModel.ReloadDisplayPath();
            }

            // A true result makes Closing keep the new chain instead of restoring the snapshot.
            DialogResult = true;
            Close();
        }
        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // A false result makes Closing restore the chain from before the dialog opened.
            DialogResult = false;
            Close();
        }

        #endregion

        /// <summary>
        /// 解消方法
        /// </summary>
        /// <param name="disposing">ユーザー定義フラグ</param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the token source is released; it is disposed only when called with disposing
            // true.
            if (disposing && (m_CancelRequest != null))
            {
                m_CancelRequest.Dispose();
            }
        }

        /// <summary>
        /// メモリ破棄
        /// </summary>
        public void Dispose()
        {
            // Releases the token source and tells the garbage collector no finalizer call is
            // needed for this object.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.CloudService;
using MahApps.Metro.Controls;
using PrintScanHub.Common;
using PrintScanHub.Controller.CloudAccess;

namespace PrintScanHub.View.UserControls
{
    /// <summary>
    /// The cloud service hub: the signed-in user's services, the documents of the chosen one, a
    /// search over them, and the chosen documents downloaded as PDF and opened.
    /// </summary>
    public partial class CloudServiceHub : MetroWindow
    {
        #region Member variables

        /// <summary>
        /// Serves every request of the window; it is cancelled when the window closes.
        /// </summary>
        private CancellationTokenSource m_CancelRequest = new CancellationTokenSource();

        #endregion

        #region Constructor

        public CloudServiceHub()
        {
            InitializeComponent();
            if (Constants.IsSupportRTL)
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }

            this.Owner = SwitchPages.MWindow;
            this.Closing += CloudServiceHub_Closing;
            // The list shows the shared ListCloudService collection itself, not a copy.
            lst_Service.ItemsSource = DIInstance.CloudAccess.ListCloudService;
        }

        #endregion

        #region Functions

        /// <summary>
        /// Runs a listing request and shows the entries it gives; a failure shows its message.
        /// </summary>
        private async Task ShowChildren<T>(Func<Task<CloudResult<T>>> request, Func<T, List<Child>> children)
        {
            // The whole window is disabled while a request runs, so no second listing or search
            // can start. The finally enables it again on every path.
            this.IsEnabled = false;
            try
            {
                CloudResult<T> result = await request();
                if (result.IsSuccess)
                {
                    // A successful result replaces the listing. A failed one leaves the previous
                    // listing in place.
                    lst_Document.ItemsSource = children(await result.ReadObject());
                }
                else
                {
                    string message;
                    ShowMessageError(Utilities.GetLeiaErrorCode(result, out message), message);
                }
            }
            catch (LeiaException ex)
            {
                Logger.WriteError(ex);
                ShowMessageError(ex.ErrorCode, string.Empty);
            }
            catch (HttpRequestException ex)
            {
                Logger.WriteError(ex);
                ShowMessageError(Enum.LIEA_ERROR_CODE.NETWORK_ERROR, string.Empty);
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                // A cancelled request can surface as a general exception, so the token state
                // decides between CANCEL and OTHER.
                ShowMessageError(m_CancelRequest.IsCancellationRequested ? Enum.LIEA_ERROR_CODE.CANCEL : Enum.LIEA_ERROR_CODE.OTHER, string.Empty);
            }
            finally
            {
                this.IsEnabled = true;
            }
        }

        private Task ShowDocuments(string serviceId, string containerId)
        {
            return ShowChildren(() => DIInstance.CloudAccess.CloudBridgeAccess.GetDocuments(serviceId, containerId, m_CancelRequest),
                                documents => documents.Children);
        }

        private void ShowMessageError(Enum.LIEA_ERROR_CODE errorCode, string errorMessage)
        {
            string content = Utilities.CreateLeiaErrorContent(errorCode, errorMessage);
            // Nothing is shown when the content is empty, or once the window has begun closing and
            // the token is cancelled.
            if (!string.IsNullOrEmpty(content) && !m_CancelRequest.IsCancellationRequested)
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
            }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Lists the top container of the chosen service.
        /// </summary>
        private async void lst_Service_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DocumentDevicePortalLibrary.Entities.CloudService service = lst_Service.SelectedItem as DocumentDevicePortalLibrary.Entities.CloudService;
            if (service != null)
            {
                await ShowDocuments(service.ServiceInfo.Id, Constants.VALUE_CSB_ROOT_CONTAINER);
            }
        }

        /// <summary>
        /// Opens a folder of the listing.
        /// </summary>
        private async void lst_Document_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Child child = lst_Document.SelectedItem as Child;
            // Only containers open on double click. A document does nothing.
            if (child != null && child.Type == Constants.BROWSE_FILE_CONTAINER)
            {
                await ShowDocuments(child.Service, child.Id);
            }
        }

        /// <summary>
        /// Searches the chosen service, or all services when none is chosen.
        /// </summary>
        private async void btn_Search_Click(object sender, RoutedEventArgs e)
        {
            DocumentDevicePortalLibrary.Entities.CloudService service = lst_Service.SelectedItem as DocumentDevicePortalLibrary.Entities.CloudService;
            // With no service chosen, the search goes to VALUE_ANY and still starts from the root
            // container.
            string serviceId = service != null ? service.ServiceInfo.Id : Constants.VALUE_ANY;
            string key = tb_Search.Text;
            await ShowChildren(() => DIInstance.CloudAccess.CloudBridgeAccess.SearchDocuments(serviceId, Constants.VALUE_CSB_ROOT_CONTAINER, key, m_CancelRequest),
                               found => found.Children);
        }

        /// <summary>
        /// Downloads the chosen documents as PDF into the hub's folder; DownloadCtrl opens each one.
        /// The download runs off the UI thread, as it waits on its requests.
        /// </summary>
        private async void btn_Download_Click(object sender, RoutedEventArgs e)
        {
            // Containers in the selection are left out. With no document chosen, the method
            // returns before disabling the window.
            List<Child> documents = lst_Document.SelectedItems.OfType<Child>().Where(o => o.Type == Constants.BROWSE_FILE_DOCUMENT).ToList();
            if (documents.Count == 0)
            {
                return;
            }
            DownloadData downloadData = new DownloadData()
            {
                Path = AppDataPath.APPDATA_FOLDER_DOC_HUB,
                Data = documents,
                Type = (int)Enum.DOWNLOAD_TYPE.PDF
            };
            this.IsEnabled = false;
            try
            {
                DownloadCtrl downloadCtrl = new DownloadCtrl(DIInstance.CloudAccess, downloadData);
                // Uses the same token, so closing the window cancels the download as well.
                DownloadDocumentError result = await Task.Run(() => downloadCtrl.DownloadAllFile(m_CancelRequest));
                if (result.ErrorCode != (int)Enum.LIEA_ERROR_CODE.NO_ERROR)
                {
                    ShowMessageError((Enum.LIEA_ERROR_CODE)result.ErrorCode, result.ErrorContent);
                }
            }
            finally
            {
                this.IsEnabled = true;
            }
        }

        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void CloudServiceHub_Closing(object sender, CancelEventArgs e)
        {
            // Cancelled first, so pending requests stop and their errors raise no message box
            // while the window closes. This handler never cancels the close.
            m_CancelRequest.Cancel();
            SwitchPages.CloseWindowDialog(this);
        }

        #endregion
    }
}

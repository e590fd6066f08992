/*
 * Manages the save destinations and file types offered for scanned images, and writes scans either
 * to a local folder or through a temporary local file that is uploaded to a cloud service. The
 * constructor seeds the option lists with one local destination and the PDF, PNG and JPG types.
 * ReloadListCloudAsync later replaces every destination after the first with the services reported
 * by CloudAccess and restores the earlier choice. The public SaveImage chooses between one
 * multi-page PDF and a per-page loop; both build paths with CreateFileNameOutput and call the
 * private SaveImage. Save cancellation runs through the static SaveTokenSource shared by all
 * instances.
 */
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.CloudService;
using DocumentDevicePortalLibrary.Model.PullScan;
using PrintScanHub.Common;
using PrintScanHub.Extensions;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using static DocumentDevicePortalLibrary.Model.CloudService.CloudAccess;
using System.IO;
using System.Collections.Generic;
using Utilities = PrintScanHub.Common.Utilities;
using System.Threading;
using System.Linq;
using System.Threading.Tasks;

namespace PrintScanHub.Controller.PullScan
{
    using CloudAccess = DocumentDevicePortalLibrary.Model.CloudService.CloudAccess;

    public class SaveCtrl : IDisposable
    {
        #region Members
        private readonly object m_LockObject = new object();
        public ScanSaveOption m_SaveOption;
        private CloudAccess m_CloudAccess;
        /// <summary>
        /// Progress of the latest ReloadListCloudAsync: LOADING while it runs, then SUCCESS or
        /// ERROR.
        /// </summary>
        private Enum.CLOUD_LOAD_STEP LoadServiceSaveTo;
        /// <summary>
        /// Starts null, and CancelReloadListCloud replaces it; while it is null,
        /// UpdateListCloudAsync skips its cancellation check.
        /// </summary>
        private CancellationTokenSource ListServiceTokenSource = null;
        /// <summary>
        /// Copy of CloudAccess.TimeCloudConnected from the last AVAILABLE reload; cleared after an
        /// UNAVAILABLE reload or a failed reload. In this class it is only logged.
        /// </summary>
        private DateTime? m_TimeCloudConnected = null;
        /// <summary>
        /// The last non-null SaveToCurrent captured when a reload starts; it is kept across reloads
        /// even if the selection is later cleared.
        /// </summary>
        private SaveTo m_KeepSaveToData = null;
        /// <summary>
        /// These are static and shared by every SaveCtrl. Dispose disposes this shared source
        /// unless a save is running; each save starts with a new one.
        /// </summary>
        public static CancellationTokenSource SaveTokenSource = new CancellationTokenSource();
        /// <summary>
        /// While this is true, Dispose does not dispose the shared SaveTokenSource.
        /// </summary>
        public static bool IsSaving = false;
        /// <summary>
        /// Set to true after every public SaveImage call, whatever status that call returns.
        /// </summary>
        public static bool m_CancelSave = false;
        #endregion

        #region Constructors
        public SaveCtrl(ScanSaveOption saveOption, CloudAccess cloudAccess)
        {
            m_SaveOption = saveOption;
            m_CloudAccess = cloudAccess;
            // Must run before any cloud reload, because it puts the local destination at index 0,
            // which UpdateListCloudAsync keeps. Both list builders append rather than clear, so
            // sharing one ScanSaveOption between two instances duplicates entries.
            CreateListSaveTo();
            CreateListFileTypeLocal();
        }
        #endregion

        #region Public methods

        /// <summary>
        /// CreateListFileTypeLocal
        /// </summary>
        public void CreateListFileTypeLocal()
        {
            // Create by PDF, PNG, JPG
            m_SaveOption.ListFileType.Add(new FileType(".pdf", "PDF", mIsOnlyPdf: false, mIsEnabled: false));
            m_SaveOption.ListFileType.Add(new FileType(".png", "PNG", mIsOnlyPdf: false, mIsEnabled: false));
            m_SaveOption.ListFileType.Add(new FileType(".jpg", "JPG", mIsOnlyPdf: false, mIsEnabled: false));

            // Check Default File Type
            var fileType = m_SaveOption.ListFileType.Where(entity => entity.DisplayNameFileType.Equals(m_SaveOption.DisplayFileTypeCurrent)).FirstOrDefault();
            // If the stored display name matches none of the three types, a case-sensitive
            // comparison, the selection falls back to PDF; a null stored name also falls back.
            if (fileType == null)
            {
                m_SaveOption.DisplayFileTypeCurrent = "PDF";
            }
        }

        /// <summary>
        /// CreateListSaveTo
        /// </summary>
        public void CreateListSaveTo()
        {
            // Create by PC or Network
            string pathFileLocal = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

            // Check DisplayPath
            //  - has Path  : pathFileLocal = DisplayPath
            //  - no path   : Folder MyPicture
            if (!string.IsNullOrEmpty(m_SaveOption.DisplayPath) && Directory.Exists(m_SaveOption.DisplayPath))
            {
                // A stored folder is used only if it still exists; otherwise the path stays at My
                // Pictures.
                pathFileLocal = m_SaveOption.DisplayPath;
            }
            // This entry is always index 0, and UpdateListCloudAsync treats index 0 as the local
            // destination.
            m_SaveOption.ListSaveTo.Add(new SaveTo(Properties.Resources.UID_PC_OR_NETWORK, Constants.LOCAL_NETWORK, mPathSaveImage: pathFileLocal));

            // Check Default SaveTo 
            if (m_SaveOption.DisplaySaveToCurrent != Constants.LOCAL_NETWORK)
            {
                // The display selection always starts at local. A cloud choice comes back only
                // through the restore step of a reload.
                m_SaveOption.DisplaySaveToCurrent = Constants.LOCAL_NETWORK;
            }

            // Show Help Information
            m_SaveOption.HelpSaveTo = Properties.Resources.UID_SCAN_TOOLTIP_SAVETO;
        }

        /// <summary>
        /// ReloadList SaveTo
        /// </summary>
        public async Task ReloadListCloudAsync()
        {
            // Check cancel loading
            if (m_CloudAccess == null)
            {
                // Returns without touching LoadServiceSaveTo, so the previous step value stays.
                Logger.WriteInfo(LogMessage.SCAN_CANCEL_GET_LIST_SERVICE, null, 0);
                return;
            }
            try
            {
                Logger.WriteInfo(LogMessage.SCAN_RELOAD_LIST_SAVE_TO,
                                m_CloudAccess.AccessStatus,
                                m_CloudAccess.TimeCloudConnected,
                                this.m_TimeCloudConnected);

                // Display status updating
                LoadServiceSaveTo = Enum.CLOUD_LOAD_STEP.LOADING;
                // Keep current Save To
                if (m_SaveOption.SaveToCurrent != null)
                {
                    // Captured only when non-null, so a choice kept by an earlier reload survives
                    // a reload where the selection is empty.
                    m_KeepSaveToData = m_SaveOption.SaveToCurrent;
                }

                // Check Cloud available
                switch (m_CloudAccess.AccessStatus)
                {
                    case ACCESS_STATUS.AVAILABLE:
                        // Any exception here, including cancellation, goes to the catch block and
                        // leaves the step at ERROR.
                        var listCloud = await m_CloudAccess.GetConnectedCloudServiceListAsync(ListServiceTokenSource).ConfigureAwait(false);
                        await UpdateListCloudAsync(listCloud, this.m_KeepSaveToData, ListServiceTokenSource).ConfigureAwait(false);

                        // Update time is last executed
                        this.m_TimeCloudConnected = m_CloudAccess.TimeCloudConnected;
                        break;

                    // An empty list clears all cloud entries and leaves only the local one. A
                    // status other than these two cases leaves the list unchanged, yet the step is
                    // still set to SUCCESS.
                    case ACCESS_STATUS.UNAVAILABLE: // No reset time, for prevent send request call list server  
                        await UpdateListCloudAsync(new List<CloudService>(), this.m_KeepSaveToData, ListServiceTokenSource).ConfigureAwait(false);
                        this.m_TimeCloudConnected = null;
                        break;
                }
                LoadServiceSaveTo = Enum.CLOUD_LOAD_STEP.SUCCESS;
                Logger.WriteInfo(LogMessage.SCAN_GET_LIST_SERVICE,
                                m_SaveOption.ListSaveTo.Count,
                                LoadServiceSaveTo);
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                Logger.WriteInfo(LogMessage.SCAN_CANCEL_GET_LIST_SERVICE, m_CloudAccess, m_CloudAccess.ListCloudService.Count);

                this.m_TimeCloudConnected = null; // reset
                LoadServiceSaveTo = Enum.CLOUD_LOAD_STEP.ERROR;
            }
        }

        /// <summary>
        /// UpdateListCloudAsync
        /// </summary>
        /// <param name="cloudServiceList"></param>
        /// <param name="saveToRestore">SaveTo data need restore after updated</param>
        /// <param name="tokenSource"></param>
        private async Task UpdateListCloudAsync(IEnumerable<CloudService> cloudServiceList, SaveTo saveToRestore, CancellationTokenSource tokenSource)
        {
            // Check cancel token
            if (tokenSource != null && tokenSource.IsCancellationRequested)
            {
                throw new TaskCanceledException();
            }

            // The SaveTo objects are built before the dispatcher call; only the collection changes
            // run on the application's UI thread.
            List<SaveTo> newListSaveTo = cloudServiceList.Select(service => new SaveTo(service.ServiceInfo.Name, service.ServiceInfo.Id, service)).ToList();

            var observableListSaveTo = m_SaveOption.ListSaveTo;
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // Remove old list, except first item(Local Network)
                for (int iIndex = observableListSaveTo.Count - 1; iIndex > 0 ; iIndex--)
                {
                    // The loop stops at index 1, so the local entry survives. For example, with
                    // Count 4 it removes indexes 3, 2 and 1.
                    observableListSaveTo.RemoveAt(iIndex);
                }

                // Add new list
                foreach (var newData in newListSaveTo)
                {
                    observableListSaveTo.Add(newData);
                }

                // Restore previous data that before updated
                if (saveToRestore != null)
                {
                    // A kept SaveTo with no Cloud maps to the local entry. Otherwise the kept
                    // SaveTo is matched by service Id among the new cloud entries. If that service
                    // is gone, the result is null and the current selection is left unchanged.
                    var itemSaveToValid = (saveToRestore.Cloud == null) ? observableListSaveTo[0] : observableListSaveTo.Skip(1).FirstOrDefault(saveTo => saveTo.Cloud.ServiceInfo.Id.Equals(saveToRestore.Cloud.ServiceInfo.Id));
                    if (itemSaveToValid != null)
                    {
                        m_SaveOption.SaveToCurrent = itemSaveToValid;
                        m_SaveOption.DisplaySaveToCurrent = itemSaveToValid.SaveToDes;
                    }
                }
            });
        }

        /// <summary>
        /// CancelReloadListCloud
        /// </summary>
        public void CancelReloadListCloud()
        {
            // Cancels the list-loading token so an in-flight reload fails into ERROR, and gives
            // the field a fresh source for the next reload.
            Utilities.CancelAndRefreshTokenSource(ref ListServiceTokenSource);
        }

        /// <summary>
        /// CreateFileNameOutput
        /// </summary>
        /// <returns></returns>
        public bool CreateFileNameOutput(string timeSaved, out string filePath, int totalFile = 0, int index = 0)
        {
            // Cleared first so that every false return leaves an empty path.
            filePath = string.Empty;
            string fileName = string.Empty;
            try
            {
                // Create Name Image
                if (string.IsNullOrEmpty(this.m_SaveOption.FileName) || this.m_SaveOption.FileName.Trim().Length == 0)
                {
                    // With no usable name, the timestamp gives a default, for example
                    // ScanData_20240101120000.
                    fileName = "ScanData_" + timeSaved;
                }
                else
                {
                    fileName = m_SaveOption.FileName.Trim();
                }
                // With more than one file, each name gets a 1-based suffix. For example, totalFile
                // 3 and index 0 give Scan-1; the increment changes only the local parameter.
                fileName = (totalFile > 1) ? $"{fileName}-{++index}" : fileName;
                fileName += this.m_SaveOption.FileTypeCurrent.SaveAsFileType;

                var saveTo = this.m_SaveOption.SaveToCurrent;
                // Cloud saves are first written to the app-data cloud folder and uploaded from
                // there.
                var folderOutput = (saveTo.SaveToDes.Equals(Constants.LOCAL_NETWORK)) ? saveTo.PathSaveImage : AppDataPath.APPDATA_FOLDER_CLOUD;
                // Create Folder if is non-exits (for Windows 7)
                if (!saveTo.SaveToDes.Equals(Constants.LOCAL_NETWORK) && !Directory.Exists(folderOutput))
                {
                    // Only the cloud folder is created; a missing local folder is not created
                    // here.
                    Directory.CreateDirectory(folderOutput);
                }

                string pathOutputFile = Path.Combine(folderOutput, fileName);

                // The path is passed by ref, so the path that is kept is whatever
                // Utilities.CreateNewFileNameInDirectory leaves in it.
                if (Utilities.CreateNewFileNameInDirectory(ref pathOutputFile, folderOutput))
                {
                    filePath = pathOutputFile;
                    return true;
                }
            }
            catch { }
            // Any exception is swallowed, and the save methods treat false as SCAN_NAME_TOO_LARGE.
            return false;
        }

        /// <summary>
        /// CreateFileNameInScanSaveOption
        /// </summary>
        public void CreateFileNameInScanSaveOption()
        {
            try
            {
                // A null FileName throws here and is only logged, leaving the name unchanged.
                string fileNameCurrent = m_SaveOption.FileName.Trim();

                // Is File Name Null or Empty
                if (!string.IsNullOrEmpty(fileNameCurrent))
                {
                    // Matches only a whole bracketed number such as (12).
                    string pattern = @"^(\()\d+(\))$";

                    string fileIndex = string.Empty;
                    if (fileNameCurrent.Contains("("))
                    {
                        // Get Char of files (*)
                        fileIndex = fileNameCurrent.Substring(fileNameCurrent.LastIndexOf("("));
                    }

                    Regex regex = new Regex(pattern);
                    // Is not the file name in the format (n) return (1)
                    if (!regex.IsMatch(fileIndex))
                    {
                        // Examples: Scan becomes Scan(1); Scan(a) becomes Scan(a)(1); Scan(4)x
                        // becomes Scan(4)x(1), because the suffix (4)x fails the pattern.
                        m_SaveOption.FileName = $"{fileNameCurrent}(1)";
                    }
                    else
                    {
                        // Is the file name in the format (n) -> (n+1)
                        m_SaveOption.FileName = $"{fileNameCurrent.Substring(0, fileNameCurrent.LastIndexOf("(") + 1)}{(Convert.ToInt32(fileIndex.Replace("(", "").Replace(")", "")) + 1)})";
                    }
                }
            }
            catch (Exception exp)
            {
                Logger.WriteError(exp);
            }
        }

        /// <summary>
        /// SaveImage
        /// </summary>
        /// <param name="arrayInputPath"></param>
        /// <param name="pathOutputFile"></param>
        private async Task<Enum.SAVE_IMAGE_STATUS> SaveImage(string[] arrayInputPath, string pathOutputFile)
        {
            // Runs on the thread pool so that file conversion and upload stay off the caller's
            // thread.
            return await Task.Run(async () =>
            {
                Enum.SAVE_IMAGE_STATUS statuSaveImg = Enum.SAVE_IMAGE_STATUS.OTHER;
                try
                {
                    // Save File to Local or Cloud
                    var fileType = m_SaveOption.DisplayFileTypeCurrent;
                    var isSaveSinglePage = m_SaveOption.IsSaveSinglePage;
                    // Checked before anything is written, so a cancelled save produces no file.
                    if (SaveTokenSource.IsCancellationRequested)
                    {
                        return Enum.SAVE_IMAGE_STATUS.CANCEL;
                    }
                    // The local write happens for every destination; for cloud destinations this
                    // file is the upload source.
                    statuSaveImg = SaveFactory.SaveImageFromLocal(arrayInputPath, pathOutputFile, fileType, isSaveSinglePage);

                    Logger.WriteInfo("SaveToDes : {0}", m_SaveOption.SaveToCurrent.SaveToDes);

                    if (!m_SaveOption.SaveToCurrent.SaveToDes.Equals(Constants.LOCAL_NETWORK))
                    {
                        if (statuSaveImg == Enum.SAVE_IMAGE_STATUS.OK)
                        {
                            // Uploads go to the root container unless the cloud entry has a
                            // current directory.
                            var parentDirectoryId = Constants.VALUE_CSB_ROOT_CONTAINER;
                            if (m_SaveOption.SaveToCurrent.Cloud.CurrentDirectory != null)
                            {
                                parentDirectoryId = m_SaveOption.SaveToCurrent.Cloud.CurrentDirectory.GetChildDirectoryOnCloud().Id;
                            }

                            if (SaveTokenSource.IsCancellationRequested)
                            {
                                statuSaveImg = Enum.SAVE_IMAGE_STATUS.CANCEL;
                            }
                            else
                            {
                                statuSaveImg = await SaveFactory.SaveImageFromCloud(m_CloudAccess.CloudBridgeAccess,
                                                                                    m_SaveOption.SaveToCurrent.Cloud.ServiceInfo.Id,
                                                                                    parentDirectoryId,
                                                                                    pathOutputFile,
                                                                                    SaveTokenSource);
                            }
                        }
                        // Remove file after save
                        Utilities.DeleteAllFile(AppDataPath.APPDATA_FOLDER_CLOUD);
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteError(ex);
                    statuSaveImg = Enum.SAVE_IMAGE_STATUS.OTHER;
                }
                finally
                {
                    // A cancellation requested at any point overrides the result, even OK or an
                    // error status.
                    if (SaveTokenSource.IsCancellationRequested)
                    {
                        statuSaveImg = Enum.SAVE_IMAGE_STATUS.CANCEL;
                    }
                }
                return statuSaveImg;
            });
        }

        /// <summary>
        /// Save Image to Local or Cloud
        /// </summary>
        /// <param name="arrayInputPath"></param>
        public async Task<Enum.SAVE_IMAGE_STATUS> SaveImage(string[] arrayInputPath)
        {
            Enum.SAVE_IMAGE_STATUS statuSave = Enum.SAVE_IMAGE_STATUS.NETWORK_ERROR;
            // One timestamp is shared by all pages of the call, so default names share the same
            // base.
            string timeSaved = DateTime.Now.ToString("yyyyMMddHHmmss");
            // If Save File PDF, only save to 1 File
            if (!m_SaveOption.IsSaveSinglePage && m_SaveOption.DisplayFileTypeCurrent.Equals("PDF"))
            {
                statuSave = await SaveMultilPage(timeSaved, arrayInputPath);
            }
            else // Save Single Page
            {
                statuSave = await SaveSinglePage(timeSaved, arrayInputPath);
            }
            m_CancelSave = true;
            return statuSave;
        }

        /// <summary>
        /// Save Multi Page
        /// </summary>
        /// <param name="timeSaved"></param>
        /// <returns></returns>
        private async Task<Enum.SAVE_IMAGE_STATUS> SaveMultilPage(string timeSaved, string[] arrayInputPath)
        {
            // Get FilePath Output
            string pathOutputFile = string.Empty; // Folder Path

            // A path that fails to build and a path at or over MAX_PATH are both reported as
            // SCAN_NAME_TOO_LARGE.
            if (!CreateFileNameOutput(timeSaved, out pathOutputFile) || pathOutputFile.Length >= Constants.MAX_PATH)
            {
                return Enum.SAVE_IMAGE_STATUS.SCAN_NAME_TOO_LARGE;
            }

            return await SaveImage(arrayInputPath, pathOutputFile);
        }

        /// <summary>
        /// Save Single Page
        /// </summary>
        /// <param name="timeSaved"></param>
        /// <returns></returns>
        private async Task<Enum.SAVE_IMAGE_STATUS> SaveSinglePage(string timeSaved, string[] arrayInputPath)
        {
            Enum.SAVE_IMAGE_STATUS statuSave = Enum.SAVE_IMAGE_STATUS.NETWORK_ERROR;
            int lengthArray = arrayInputPath.Length;
            // Stops at the first page that is not OK, and pages already saved stay in place. An
            // empty array returns the initial NETWORK_ERROR.
            for (int index = 0; index < lengthArray; index++)
            {
                string filePath = string.Empty;
                if (!CreateFileNameOutput(timeSaved, out filePath, lengthArray, index) || filePath.Length >= Constants.MAX_PATH)
                {
                    return Enum.SAVE_IMAGE_STATUS.SCAN_NAME_TOO_LARGE;
                }
                statuSave = await SaveImage(new string[] { arrayInputPath[index] }, filePath);
                if (statuSave != Enum.SAVE_IMAGE_STATUS.OK)
                {
                    break;
                }
            }
            return statuSave;
        }
        #endregion

        #region Dispose
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Because the source is static, disposing it here affects every instance; it is
                // skipped while IsSaving is true.
                if (SaveTokenSource != null && !IsSaving)
                {
                    SaveTokenSource.Dispose();
                }
                if (ListServiceTokenSource != null)
                {
                    ListServiceTokenSource.Dispose();
                }
            }
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            // Tells the garbage collector it need not finalize this instance, because
            // Dispose(true) has already run.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}

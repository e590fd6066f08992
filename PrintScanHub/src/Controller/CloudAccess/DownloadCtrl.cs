/*
 * Downloads a list of cloud documents into a local folder and then acts on them according to the
 * download type. The constructor makes sure the target folder exists. DownloadAllFile walks each
 * Child in m_DownloadData.Data, builds a local file name, calls StartDownload and stops at the
 * first failure. On success a PDF file is opened as each one arrives, a folder download opens the
 * folder at the end, and an email download returns early. StartDownload fetches through the cloud
 * bridge of the given CloudAccess.
 */
using System;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using PrintScanHub.Common;
using PrintScanHub.OEM;

namespace PrintScanHub.Controller.CloudAccess
{
    public class DownloadCtrl
    {
        #region Member variables

        DownloadData m_DownloadData;
        DocumentDevicePortalLibrary.Model.CloudService.CloudAccess m_CloudAccess;
        #endregion

        #region Constructor
        public DownloadCtrl(DocumentDevicePortalLibrary.Model.CloudService.CloudAccess cloudAccess, DownloadData downloadData)
        {
            // The folder must exist before names are checked against it and files are written into
            // it.
            if (!Directory.Exists(downloadData.Path))
            {
                Directory.CreateDirectory(downloadData.Path);
            }
            m_DownloadData = downloadData;
            m_CloudAccess = cloudAccess;
        }
        #endregion

        #region Functions

        public async Task<DownloadDocumentError> DownloadAllFile(CancellationTokenSource tokenSource)
        {
            string asciiFileName = string.Empty;
            string fileType = string.Empty;
            // Because the result starts at UNDEFINE, an empty Data list returns UNDEFINE rather
            // than NO_ERROR and opens nothing.
            DownloadDocumentError downloadDocumentError = new DownloadDocumentError
            {
                ErrorCode = (int)Enum.LIEA_ERROR_CODE.UNDEFINE
            };
            string emailAddress = string.Empty;
            try
            {
                // Without any network the loop is skipped and NETWORK_DOWN is returned.
                bool Excess = NetworkInterface.GetIsNetworkAvailable();
                if (Excess)
                {
                    // For each successful email download, maps the full local path to its ASCII
                    // name.
                    Dictionary<string, string> dataSend = new Dictionary<string, string>();
                    foreach (Child item in m_DownloadData.Data)
                    {
                        string fileName = item.Name;

                        // Only the last extension is removed: "report.v2.docx" becomes
                        // "report.v2".
                        if (fileName.Contains("."))
                        {
                            fileName = fileName.Substring(0,
                                fileName.LastIndexOf("."));
                        }
                        if (m_DownloadData.Type == (int)Enum.DOWNLOAD_TYPE.PDF)
                        {
                            fileType = ".pdf";
                        }
                        else
                        {
                            // An Extension of "**" takes the suffix from Name instead: Name
                            // "scan.tiff" with base "scan" gives ".tiff".
                            fileType = item.Extension.Equals("**") ? item.Name.Replace(fileName, "") : item.Extension;
                        }
                        fileName += fileType;
                        // fileName is passed by ref, so the name used from here on may differ from
                        // the one built above.
                        Utilities.CreateDownloadFileName(ref fileName, m_DownloadData.Path);
                        asciiFileName = Utilities.ConvertStringToASCII(fileName);
                        if (m_DownloadData.Type == (int)Enum.DOWNLOAD_TYPE.EMAIL)
                        {
                            // An email download whose name changes under ASCII conversion gets a
                            // timestamp name with the same extension instead. This replacement is
                            // made after CreateDownloadFileName has run.
                            if (!asciiFileName.Equals(fileName))
                            {
                                fileName = Constants.VALUE_EMAIL + DateTime.Now.ToString("yyyyMMddhhmmss") + fileType;
                            }
                        }

                        Logger.WriteInfo(LogMessage.CALL_DOWNLOAD_FILE, m_DownloadData.Type);
                        Logger.WriteInfo("(Peformance) Start download file from cloud");
                        DownloadDocumentError res = await StartDownload(item, fileName, tokenSource);

                        // Each result replaces the previous one, so the checks after the loop see
                        // only the final file's outcome.
                        downloadDocumentError = res;
                        Logger.WriteInfo("(Peformance) End download file from cloud");
                        if (downloadDocumentError.ErrorCode == (int)Enum.LIEA_ERROR_CODE.NO_ERROR && m_DownloadData.Type == (int)Enum.DOWNLOAD_TYPE.EMAIL)
                        {
                            dataSend.Add(m_DownloadData.Path + Constants.STR_DOUBLE_S + fileName, asciiFileName);
                        }
                        if (downloadDocumentError.ErrorCode == (int)Enum.LIEA_ERROR_CODE.NO_ERROR && m_DownloadData.Type == (int)Enum.DOWNLOAD_TYPE.PDF)
                        {
                            // For PDF, each successful file is opened with the shell's default
                            // handler as soon as it lands.
                            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(m_DownloadData.Path + Constants.STR_DOUBLE_S + fileName) { UseShellExecute = true });
                        }
                        else
                        {
                            // Any failure stops the loop, leaving the later items undownloaded and
                            // that error as the result.
                            if (downloadDocumentError.ErrorCode != (int)Enum.LIEA_ERROR_CODE.NO_ERROR)
                            {
                                break;
                            }
                        }
                    }
                    // The folder is opened once, only after every item has succeeded.
                    if (downloadDocumentError.ErrorCode == (int)Enum.LIEA_ERROR_CODE.NO_ERROR && m_DownloadData.Type == (int)Enum.DOWNLOAD_TYPE.FOLDER)
                    {
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(m_DownloadData.Path) { UseShellExecute = true });
                    }
                    else if (downloadDocumentError.ErrorCode == (int)Enum.LIEA_ERROR_CODE.NO_ERROR && (m_DownloadData.Type == (int)Enum.DOWNLOAD_TYPE.EMAIL))
                    {
                        return downloadDocumentError;
                    }

                }
                else
                {
                    downloadDocumentError = new DownloadDocumentError
                    {
                        ErrorCode = (int)Enum.LIEA_ERROR_CODE.NETWORK_DOWN
                    };
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                downloadDocumentError = new DownloadDocumentError
                {
                    ErrorCode = (int)Enum.LIEA_ERROR_CODE.UNDEFINE
                };
            }
            return downloadDocumentError;
        }

        /// <summary>
        /// Only the PDF type reaches the cloud bridge; every other type returns UNDEFINE without
        /// sending a request.
        /// </summary>
        public async Task<DownloadDocumentError> StartDownload(Child child, string fileName, CancellationTokenSource tokenSource)
        {
            if (System.Enum.IsDefined(typeof(Enum.DOWNLOAD_TYPE), m_DownloadData.Type) && m_DownloadData.Type == (int)Enum.DOWNLOAD_TYPE.PDF)
            {
                DownloadDocumentError res = await m_CloudAccess.CloudBridgeAccess.DownloadDocumentAsync(child.Service, child.Id, fileName, m_DownloadData.Path, tokenSource);
                return res;
            }

            return new DownloadDocumentError
            {
                ErrorCode = (int)Enum.LIEA_ERROR_CODE.UNDEFINE
            };
        }
        #endregion
    }
}

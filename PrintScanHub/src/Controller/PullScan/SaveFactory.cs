/*
 * Writes scanned page images either to a local file or to a cloud service, and reports the outcome
 * as a SAVE_IMAGE_STATUS value instead of letting the handled failures escape. Local saves first
 * validate the target. They then either hand the page files to native PDF/TIFF converters or
 * re-encode the first page as PNG or JPG through System.Drawing, and they delete the output file
 * when the result is not success. Cloud saves pass one file to an ICloudBridgeAccess upload and
 * map each kind of failure to a status. Results also land in static fields that each call resets,
 * so callers read them after a save returns and before the next one starts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model;
using DocumentDevicePortalLibrary.Model.CloudService;
using PrintScanHub.Common;
using PrintScanHub.Controller.CloudAccess;
using PrintScanHub.Enum;

namespace PrintScanHub.Controller.PullScan
{
    public class SaveFactory
    {
        /// <summary>
        /// Holds the service's faultstring from the last cloud upload. It is cleared at the start
        /// of every upload and set only when the error reply is JSON with a non-empty faultstring,
        /// together with status ERRORS_FROM_SERVICE.
        /// </summary>
        public static string ErrorFormCloud { get; set; }

        /// <summary>
        /// Output path of the last local save. It is reset to empty at the start of each local save
        /// and set only on the PNG/JPG branch, so it stays empty after a PDF or TIFF save.
        /// </summary>
        public static string m_PathSaveImage = string.Empty;
        /// <summary>
        /// This function saves the image from local
        /// </summary>
        /// <param name="inputFileName"></param>
        /// <param name="outputFile"></param>
        /// <param name="type"></param>
        public static SAVE_IMAGE_STATUS SaveImageFromLocal(string[] inputFileName, string outputFile, string type, bool isSaveSinglePage)
        {
            // Forwards to SaveImageToLocal; the local path takes its cancellation from
            // SaveCtrl.SaveTokenSource rather than from a parameter.
            return SaveImageToLocal(inputFileName, outputFile, type, isSaveSinglePage);
        }

        /// <summary>
        /// This function saves the image to a cloud service
        /// </summary>
        /// <param name="cloudBridgeAccess"></param>
        /// <param name="serviceId"></param>
        /// <param name="containerID"></param>
        /// <param name="inputFileName"></param>
        /// <param name="tokenSource"></param>
        public static async Task<SAVE_IMAGE_STATUS> SaveImageFromCloud(ICloudBridgeAccess cloudBridgeAccess, string serviceId, string containerID, string inputFileName, CancellationTokenSource tokenSource)
        {
            // The private upload catches its own exceptions, so the caller receives a status for
            // every failure it handles.
            SAVE_IMAGE_STATUS status = await SaveImageToCloud(cloudBridgeAccess, serviceId, containerID, inputFileName, tokenSource);
            return status;
        }

        /// <summary>
        /// This function upload the image to the target
        /// </summary>
        /// <param name="cloudBridgeAccess"></param>
        /// <param name="serviceId"></param>
        /// <param name="containerID"></param>
        /// <param name="inputFileName"></param>
        private static async Task<SAVE_IMAGE_STATUS> SaveImageToCloud(ICloudBridgeAccess cloudBridgeAccess, string serviceId, string containerID, string inputFileName, CancellationTokenSource tokenSource)
        {
            // Starts as success, so a completed upload with the network still available returns
            // SAVE_SCAN_SUCCESS.
            SAVE_IMAGE_STATUS saveStatus = SAVE_IMAGE_STATUS.SAVE_SCAN_SUCCESS;
            ErrorFormCloud = string.Empty;
            try
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                // The upload name is the text after the last backslash: "C:\scan\page1.jpg" gives
                // "page1.jpg", and a path with no backslash gives LastIndexOf -1 + 1 = 0, which is
                // the whole string.
                await cloudBridgeAccess.UploadImage(
                    serviceId,
                    containerID,
                    parameters,
                    inputFileName.Substring(inputFileName.LastIndexOf("\\") + 1), inputFileName, string.Empty, tokenSource);
            }
            catch (WebException webe)
            {
                Logger.WriteError(webe);
                // A null Response means no HTTP reply came back, and that case falls through to
                // UPLOAD_ERROR in the final else. JSON error bodies are read in full to look for a
                // service message.
                if ((webe.Response != null) && (webe.Response.ContentType.Contains(Constants.APP_JSON)))
                {
                    using (StreamReader reader = new StreamReader(webe.Response.GetResponseStream()))
                    {
                        string serverResponse = reader.ReadToEnd();
                        if (!string.IsNullOrEmpty(serverResponse))
                        {
                            // An empty body, or a parsed body with an empty faultstring, yields
                            // UPLOAD_ERROR rather than ERRORS_FROM_SERVICE.
                            DocHubError docHubError = JsonParser.Parse<DocHubError>(serverResponse);
                            if (!string.IsNullOrEmpty(docHubError.faultstring))
                            {
                                ErrorFormCloud = docHubError.faultstring;
                                saveStatus = SAVE_IMAGE_STATUS.ERRORS_FROM_SERVICE;
                            }
                            else
                            {
                                saveStatus = SAVE_IMAGE_STATUS.UPLOAD_ERROR;
                            }
                        }
                        else
                        {
                            saveStatus = SAVE_IMAGE_STATUS.UPLOAD_ERROR;
                        }
                    }
                }
                else if (webe.Response is HttpWebResponse &&
                        (((HttpWebResponse)webe.Response).StatusCode == HttpStatusCode.GatewayTimeout ||
                        ((HttpWebResponse)webe.Response).StatusCode == HttpStatusCode.InternalServerError ||
                        ((HttpWebResponse)webe.Response).StatusCode == HttpStatusCode.NotImplemented ||
                        ((HttpWebResponse)webe.Response).StatusCode == HttpStatusCode.BadGateway ||
                        ((HttpWebResponse)webe.Response).StatusCode == HttpStatusCode.ServiceUnavailable ||
                        ((HttpWebResponse)webe.Response).StatusCode == HttpStatusCode.HttpVersionNotSupported))
                {
                    // Non-JSON replies with status 500, 501, 502, 503, 504 or 505 count as
                    // server-side errors. Any other status code gives UPLOAD_ERROR.
                    saveStatus = SAVE_IMAGE_STATUS.UPLOAD_SERVER_ERROR;
                }
                else
                {
                    saveStatus = SAVE_IMAGE_STATUS.UPLOAD_ERROR;
                }
            }
            catch (TaskCanceledException cancel)
            {
                // Cancelling tokenSource surfaces as TaskCanceledException. It is caught before
                // the general handler so that it maps to CANCEL and not UPLOAD_OTHER.
                Logger.WriteError(cancel);
                saveStatus = SAVE_IMAGE_STATUS.CANCEL;
            }
            catch (LeiaException ex)
            {
                Logger.WriteError(ex);
                // A LeiaException whose code is REFRESH_TOKEN_FAILD becomes LOGOUT; any other code
                // becomes OTHER.
                saveStatus = ex.ErrorCode == LIEA_ERROR_CODE.REFRESH_TOKEN_FAILD ? SAVE_IMAGE_STATUS.LOGOUT : SAVE_IMAGE_STATUS.OTHER;
            }
            catch (Exception e)
            {
                Logger.WriteError(e);
                saveStatus = SAVE_IMAGE_STATUS.UPLOAD_OTHER;
            }
            finally
            {
                // Runs after every outcome, including success, so when no network interface is
                // available the returned status is NETWORK_ERROR whatever the upload reported.
                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    saveStatus = SAVE_IMAGE_STATUS.NETWORK_ERROR; ;
                }
            }
            return saveStatus;
        }
        /// <summary>
        /// This function save image to the local
        /// </summary>
        /// <param name="inputFileName"></param>
        /// <param name="outputFile"></param>
        /// <param name="type"></param>
        private static SAVE_IMAGE_STATUS SaveImageToLocal(string[] inputFileName, string outputFile, string type, bool isSaveSinglePage)
        {
            // Cleared up front so that a failed or PDF/TIFF save never leaves the previous PNG/JPG
            // path behind.
            m_PathSaveImage = string.Empty;
            // Only the first input file is validated. This call sits outside the try, so an empty
            // array throws IndexOutOfRangeException to the caller. Cancellation is checked next
            // and takes priority over a validation failure.
            SAVE_IMAGE_STATUS resultSaveStatus = Common.Utilities.ValidateSaveScan(inputFileName[0], outputFile);
            if (Controller.PullScan.SaveCtrl.SaveTokenSource.IsCancellationRequested)
            {
                return SAVE_IMAGE_STATUS.CANCEL;
            }
            if (resultSaveStatus != SAVE_IMAGE_STATUS.SAVE_SCAN_SUCCESS)
            {
                return resultSaveStatus;
            }
            try
            {
                // The comparison is case-sensitive: "pdf" takes the else branch, hits the switch
                // default, becomes OTHER, and the output file is deleted.
                if (type.Equals("PDF") || type.Equals("TIFF"))
                {
                    if (Controller.PullScan.SaveCtrl.SaveTokenSource.IsCancellationRequested)
                    {
                        return SAVE_IMAGE_STATUS.CANCEL;
                    }
                    resultSaveStatus = ConvertImageToPDFOrTIFF(inputFileName, outputFile, type, isSaveSinglePage);
                }
                else
                {
                    m_PathSaveImage = outputFile;
                    // Returns made at this check, or at the one in the PDF/TIFF branch, skip the
                    // deletion below, because nothing has been written yet.
                    if (Controller.PullScan.SaveCtrl.SaveTokenSource.IsCancellationRequested)
                    {
                        return SAVE_IMAGE_STATUS.CANCEL;
                    }
                    // Only the first page is re-encoded. The using block disposes the Bitmap,
                    // which releases its hold on the input file.
                    using (System.Drawing.Image image = new Bitmap(inputFileName[0]))
                    {
                        switch (type)
                        {
                            case "PNG":
                                {
                                    image.Save(outputFile, ImageFormat.Png);
                                    resultSaveStatus = SAVE_IMAGE_STATUS.SAVE_SCAN_SUCCESS;
                                    break;
                                }
                            case "JPG":
                                {
                                    image.Save(outputFile, ImageFormat.Jpeg);
                                    resultSaveStatus = SAVE_IMAGE_STATUS.SAVE_SCAN_SUCCESS;
                                    break;
                                }
                            default:
                                resultSaveStatus = SAVE_IMAGE_STATUS.OTHER;
                                break;
                        }
                    }
                }
                // Any non-success result, including CANCEL returned by the converter, removes
                // whatever output the save may have created.
                if (resultSaveStatus != SAVE_IMAGE_STATUS.SAVE_SCAN_SUCCESS)
                {
                    //Delete file created when save error
                    Common.Utilities.DeleteFile(outputFile);
                }
                return resultSaveStatus;
            }
            catch (Exception e)
            {
                Logger.WriteError(e);
                // On an exception the partial output is removed and the specific cause is reported
                // only in the log.
                Common.Utilities.DeleteFile(outputFile);
                return SAVE_IMAGE_STATUS.SAVE_SCAN_ERROR;
            }
        }

        /// <summary>
        /// This function convert image to pdf or tiff
        /// </summary>
        /// <param name="pathFileInput"></param>
        /// <param name="pathFileOutput"></param>
        /// <param name="type"></param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        private static SAVE_IMAGE_STATUS ConvertImageToPDFOrTIFF(string[] pathFileInput, string pathFileOutput, string type, bool isSaveSinglePage)
        {
            // The HandleProcessCorruptedStateExceptions attribute lets the
            // AccessViolationException handler below catch access violations raised inside the
            // native converters. Cancellation is checked just before each native call. Once a call
            // starts, these checks cannot interrupt it.
            try
            {
                int result = 0;
                switch (type)
                {
                    case "PDF":
                        if (isSaveSinglePage)
                        {
                            if (Controller.PullScan.SaveCtrl.SaveTokenSource.IsCancellationRequested)
                            {
                                return SAVE_IMAGE_STATUS.CANCEL;
                            }
                            // Single-page mode converts only the first input file.
                            result = NativeMethods.convert_file_to_pdf(pathFileInput[0], pathFileOutput, string.Empty);
                        }
                        else
                        {
                            if (Controller.PullScan.SaveCtrl.SaveTokenSource.IsCancellationRequested)
                            {
                                return SAVE_IMAGE_STATUS.CANCEL;
                            }
                            // Multi-page mode passes the whole array and its length, so the PDF
                            // holds one page per input file, in array order.
                            result = NativeMethods.convert_multi_file_to_pdf(pathFileInput, pathFileInput.Length, pathFileOutput, string.Empty);
                        }
                        break;
                    case "TIFF":
                        if (Controller.PullScan.SaveCtrl.SaveTokenSource.IsCancellationRequested)
                        {
                            return SAVE_IMAGE_STATUS.CANCEL;
                        }
                        // TIFF always converts just the first input file with a count of 1,
                        // whatever isSaveSinglePage says.
                        result = NativeMethods.convert_multi_file_to_tiff(new string[] { pathFileInput[0] }, 1, pathFileOutput);
                        break;
                    default:
                        // Only PDF and TIFF reach this method from SaveImageToLocal; any other
                        // type returns SAVE_SCAN_ERROR.
                        return SAVE_IMAGE_STATUS.SAVE_SCAN_ERROR;
                }
                // Native return codes map as follows: 1 is success, 2 is OUT_OF_MEMORY, and every
                // other value, including 0, is SAVE_SCAN_ERROR.
                switch (result)
                {
                    case 1:
                        return SAVE_IMAGE_STATUS.SAVE_SCAN_SUCCESS;
                    case 2:
                        return SAVE_IMAGE_STATUS.OUT_OF_MEMORY;
                    default:
                        return SAVE_IMAGE_STATUS.SAVE_SCAN_ERROR;
                }
            }
            catch (AccessViolationException ex)
            {
                Logger.WriteError(ex);
                return SAVE_IMAGE_STATUS.SAVE_SCAN_ERROR;
            }
            catch (Exception e)
            {
                Logger.WriteError(e);
                return SAVE_IMAGE_STATUS.SAVE_SCAN_ERROR;
            }
        }

        public static void SaveImageCloud()
        {
        }
    }
}

/*
 * Runs a scan through native scanner calls and turns what the driver reports back into .NET
 * events. Scanning registers four callbacks, builds a WIAScanData from the current ScanSettings
 * and starts ScanDocument_V2. The driver then calls onGetPathImage for each saved page and
 * onGetErrorCode for status codes. Pages reach listeners through EventRaiseImageScan with the
 * ImageInfo as sender, and codes reach them through EventScanningComplete with the code as sender.
 * The callbacks share m_ScanErrorCode and m_ImgIndex, which StartScanning resets, so a new scan
 * should begin there rather than at Scanning.
 */
using System;
using PrintScanHub.Controller.DataObject;
using static PrintScanHub.Common.NativeMethods;
using PrintScanHub.Common;
using System.IO;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Model.PullScan;
using System.Runtime.ExceptionServices;

namespace PrintScanHub.Controller.PullScan
{
    public class ScanProcessingCtrl
    {
        #region declare
        string m_DeviceID = string.Empty;
        string m_FolderSaveImage = string.Empty;

        //define callback
        private NativeMethods.dlGetErrorCode_V2 GetErrorCode = null;
        /// <summary>
        /// The callback delegates are kept in fields so they stay reachable for the garbage
        /// collector while native code may still call them.
        /// </summary>
        private NativeMethods.dlGetImagePath_V2 TranferImagePath = null;
        private NativeMethods.dlGetMessageErrorHRESULT GetMessageError = null;
        private NativeMethods.dlGetMessageError callBackGetMessageError = null;

        //start scan
        private int m_ImgIndex = 0;
        /// <summary>
        /// Last code reported by the driver; it is used to drop repeated codes and to discard the
        /// page that arrives after a stop.
        /// </summary>
        private Enum.SCANERRORCODE m_ScanErrorCode = Enum.SCANERRORCODE.MSG_WIA_NONE;
        private ScanSettings m_CurrentSetting = null;
        #endregion

        #region delegate event
        /// <summary>
        /// Both events pass their data as sender and null as EventArgs.
        /// </summary>
        public delegate void RaiseImageScan(object sender, EventArgs e);
        public delegate void ScanningComplete(object sender, EventArgs e);
        public event RaiseImageScan EventRaiseImageScan;
        public event ScanningComplete EventScanningComplete;
        #endregion

        public ScanProcessingCtrl(ScanSettings scanSettings)
        {
            m_CurrentSetting = scanSettings;
        }

        public bool StartScanning(string FolderSaveImage, string DeviceID)
        {
            m_ImgIndex = 0;
            m_DeviceID = DeviceID;
            m_FolderSaveImage = FolderSaveImage;
            // Resetting to MSG_WIA_NONE lets a code left over from a previous scan be reported
            // again.
            m_ScanErrorCode = Enum.SCANERRORCODE.MSG_WIA_NONE;
            return Scanning();
        }

        /// <summary>
        /// With this attribute, an access violation raised from native code can reach the catch
        /// blocks below instead of ending the process.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public bool Scanning()
        {
            try
            {
                //define callback message error
                GetMessageError = new NativeMethods.dlGetMessageErrorHRESULT(onGetMessageError);
                // All callbacks are registered before ScanDocument_V2, since the driver may call
                // them as soon as scanning starts.
                NativeMethods.GetErrorHRESULT(GetMessageError);

                callBackGetMessageError = new NativeMethods.dlGetMessageError(onCallBackGetMessageError);
                NativeMethods.GetMessageError(callBackGetMessageError);

                //define callback error wia
                GetErrorCode = new NativeMethods.dlGetErrorCode_V2(onGetErrorCode);
                NativeMethods.GetErrorCode_V2(GetErrorCode);
                //gọi callback transfer image path
                TranferImagePath = new NativeMethods.dlGetImagePath_V2(onGetPathImage);
                NativeMethods.GetImagePath_V2(TranferImagePath);

                WIAScanData wiaScanData = SetDataWhenScanning();

                //start scanning
                if (NativeMethods.ScanDocument_V2(wiaScanData) != true)
                {
                    return false;
                }

                return true;
            }
            catch (AccessViolationException ex)
            {
                Logger.WriteError(ex);
                return false;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                return false;
            }
        }

        private WIAScanData SetDataWhenScanning()
        {
            WIAScanData wiaScanData = new WIAScanData();
            wiaScanData.iModeInputSource = m_CurrentSetting.SourceCurrent.Index;
            wiaScanData.lXpos = 0;
            wiaScanData.lYpos = 0;
            wiaScanData.lOrientation = 1;
            wiaScanData.lPageSize = 2;
            // Extents are page size times resolution, rounded: a width of 8.5 at 300 gives 2550
            // and a height of 11 gives 3300; page width and height reuse these values.
            wiaScanData.lXextent = (int)Math.Round(m_CurrentSetting.PageCurrent.Width * m_CurrentSetting.ResolutionCurrent.ResValue);
            wiaScanData.lYextent = (int)Math.Round(m_CurrentSetting.PageCurrent.Height * m_CurrentSetting.ResolutionCurrent.ResValue);
            // Brightness and contrast are scaled by the Radio factor of their settings and
            // truncated toward zero.
            wiaScanData.lBrightness = (int)(m_CurrentSetting.BrightnessCurrent * m_CurrentSetting.BrightnessSettings.Radio);
            wiaScanData.lContrast = (int)(m_CurrentSetting.ContrastCurrent * m_CurrentSetting.ContrastSettings.Radio);
            wiaScanData.lColor = m_CurrentSetting.ColorCurrent.Value;
            wiaScanData.lXres = m_CurrentSetting.ResolutionCurrent.ResValue;
            wiaScanData.lYres = m_CurrentSetting.ResolutionCurrent.ResValue;
            wiaScanData.lPageWidth = wiaScanData.lXextent;
            wiaScanData.lPageHeight = wiaScanData.lYextent;
            // The first entry of ResolutionList is sent as the minimum resolution; an empty list
            // throws here, and Scanning turns that into false.
            wiaScanData.lXresMin = m_CurrentSetting.ResolutionList[0].ResValue;
            wiaScanData.lYresMin = m_CurrentSetting.ResolutionList[0].ResValue;
            wiaScanData.lDocumentSize = 1;
            wiaScanData.iSSegmentation = false;
            wiaScanData.iSSegmentationAgain = false;
            wiaScanData.DeviceID = m_DeviceID;
            wiaScanData.OutPutPath = m_FolderSaveImage;
            wiaScanData.iSScanAnother = false;
            wiaScanData.lScanAnotherIndex = 1;

            return wiaScanData;
        }

        [HandleProcessCorruptedStateExceptions]
        private void onGetErrorCode(int ErrorCode)
        {
            try
            {
                //callback này bị gọi nhiều lần
                //thực hiện điều kiện để chỉ ghi log khi có sự thay đổi mã lỗi
                if (m_ScanErrorCode == (Enum.SCANERRORCODE)ErrorCode)
                {
                    return;
                }
                m_ScanErrorCode = (Enum.SCANERRORCODE)ErrorCode;

                //có error code
                Logger.WriteInfo(LogMessage.SCAN_WIA_ERROR_CODE, m_ScanErrorCode);
                if (EventScanningComplete != null)
                {
                    // The sender here is the raw int code, while the catch blocks send
                    // WIA_STOP_SCANNING as an enum value, so listeners must handle both types.
                    EventScanningComplete(ErrorCode, null);
                }
            }
            catch (AccessViolationException ex)
            {
                Logger.WriteError(ex);
                if (EventScanningComplete != null)
                {
                    EventScanningComplete(Enum.SCANERRORCODE.WIA_STOP_SCANNING, null);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                if (EventScanningComplete != null)
                {
                    EventScanningComplete(Enum.SCANERRORCODE.WIA_STOP_SCANNING, null);
                }
            }
        }

        [HandleProcessCorruptedStateExceptions]
        private void onGetPathImage(string fileName)
        {
            try
            {
                Logger.WriteInfo(LogMessage.ON_GET_IMAGE_PATH);

                // A path to a file that does not exist is ignored without any event.
                if (File.Exists(fileName))
                {
                    Logger.WriteInfo(LogMessage.ON_GET_IMAGE_PATH_ERROR_CODE, m_ScanErrorCode);

                    // After a stop, the next file is deleted instead of delivered and the code
                    // goes back to MSG_WIA_NONE. Only that one file is dropped, and a later stop
                    // code will be raised again.
                    if (m_ScanErrorCode == Enum.SCANERRORCODE.WIA_STOP_SCANNING)
                    {
                        m_ScanErrorCode = Enum.SCANERRORCODE.MSG_WIA_NONE;
                        File.Delete(fileName);
                        return;
                    }

                    // The index rises before conversion, so a page that fails to decode still uses
                    // a number: if page 2 fails, the next delivered page has index 3.
                    m_ImgIndex++;
                    Logger.WriteInfo(LogMessage.SCAN_CALL_CONVERT_IMAGE_TO_IMAGEINFO);
                    //convert image path thành image info
                    ImageInfo currentImageInfo = Utilities.BitmapImageFromUri(fileName, Enum.DECODEPIXEL.SCAN);
                    if (currentImageInfo != null)
                    {
                        Logger.WriteInfo(LogMessage.SCAN_CALL_CONVERT_IMAGE_TO_IMAGEINFO_COMPLETE, true);
                        currentImageInfo.Index = m_ImgIndex;
                        if (EventRaiseImageScan != null)
                        {
                            EventRaiseImageScan(currentImageInfo, null);
                        }
                    }
                    else
                    {
                        Logger.WriteInfo(LogMessage.SCAN_CALL_CONVERT_IMAGE_TO_IMAGEINFO_COMPLETE, false);
                        // A file that cannot be decoded is deleted and no event is raised.
                        File.Delete(fileName);
                    }
                }
            }
            catch (AccessViolationException ex)
            {
                Logger.WriteError(ex);
                // On an access violation, listeners get a null image as the sign of failure. Other
                // exception types are only logged, so none escapes into the driver.
                if (EventRaiseImageScan != null)
                {
                    EventRaiseImageScan(null, null);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        private void onGetMessageError(string szMessageError)
        {
            try
            {
                // This only logs; no event is raised for these messages.
                Logger.WriteInfo(LogMessage.SCAN_WIA_ERROR_CODE_MESSAGE, szMessageError);
            }
            catch (AccessViolationException ex)
            {
                Logger.WriteError(ex);
            }

        }

        [HandleProcessCorruptedStateExceptions]
        private void onCallBackGetMessageError(string szMessageError, int iLineCode)
        {
            try
            {
                string ERROR = "ERROR";
                string codeLine = Convert.ToString(iLineCode);
                if (!string.IsNullOrEmpty(szMessageError))
                {
                    // Messages containing "ERROR" (case-sensitive) go to the error log and all
                    // others to the info log; null or empty messages are skipped.
                    if (szMessageError.IndexOf(ERROR) != -1)
                    {
                        Logger.WriteError(szMessageError + iLineCode.ToString());
                    }
                    else
                    {
                        Logger.WriteInfo(szMessageError + codeLine);
                    }
                }
            }
            catch (AccessViolationException ex)
            {
                Logger.WriteError(ex);
            }
        }
    }
}

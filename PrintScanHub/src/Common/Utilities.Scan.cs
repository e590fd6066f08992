using DocumentDevicePortalLibrary.Entities;
using PrintScanHub.Controller.DataObject;
using PrintScanHub.Controller.PullScan;
using PrintScanHub.Enum;
using PrintScanHub.Properties;
using PrintScanHub.View.MessageBox;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;

namespace PrintScanHub.Common
{
    /// <summary>
    /// The helpers of the scan area: the scanner, the scanned pages and their files, and the
    /// progress dialog of a save.
    /// </summary>
    public static partial class Utilities
    {
        #region Shared state

        /// <summary>
        /// The scan settings controllers of the open scan pages; their settings are kept in
        /// user.config.
        /// </summary>
        public static List<ScanSettingsCtrl> m_ScanSettingsCtrlList = new List<ScanSettingsCtrl>();

        /// <summary>
        /// The save controllers of the open scan pages; their save options are kept in user.config.
        /// </summary>
        public static List<SaveCtrl> m_SaveCtrlList = new List<SaveCtrl>();

        #endregion

        #region Scanner

        /// <summary>
        /// Connects WIA.dll to the scanner; SCANERRORCODE.WIA when it answers.
        /// </summary>
        public static SCANERRORCODE ConnectDevice(string deviceID)
        {
            return (SCANERRORCODE)NativeMethods.CreateDeviceAndCheckConnect(deviceID);
        }

        /// <summary>
        /// Releases the scanner that ConnectDevice connected.
        /// </summary>
        public static void DisconnectDevice()
        {
            NativeMethods.Release();
        }

        /// <summary>
        /// Asks WIA.dll to stop the running scan; it then sends WIA_STOP_SCANNING.
        /// </summary>
        public static bool CancelScanning()
        {
            return NativeMethods.StopScanning_V2(true);
        }

        #endregion

        #region Pages and paper sizes

        /// <summary>
        /// Reads a page file: its size in pixels, its resolution and its picture, decoded at the
        /// width that decodePixel names (the whole picture for DISPLAY). Null when the file cannot
        /// be read.
        /// </summary>
        public static ImageInfo BitmapImageFromUri(string path, DECODEPIXEL decodePixel)
        {
            try
            {
                ImageInfo imageInfo = new ImageInfo();
                imageInfo.PathImageOriginal = path;
                SetBitmapImage(imageInfo, decodePixel);
                return imageInfo;
            }
            catch (Exception ex)
            {
                DocumentDevicePortalLibrary.Common.Logger.WriteError(ex);
                return null;
            }
        }

        /// <summary>
        /// Decodes the page file of imageInfo into its size, resolution and pictures.
        /// </summary>
        private static void SetBitmapImage(ImageInfo imageInfo, DECODEPIXEL decodePixel)
        {
            Uri uri = new Uri(imageInfo.PathImageOriginal);
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            // Loaded at once, so the file stays free to be edited, moved or deleted.
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            bitmap.UriSource = uri;
            if (decodePixel == DECODEPIXEL.SCAN)
            {
                bitmap.DecodePixelWidth = 75;
            }
            bitmap.EndInit();
            bitmap.Freeze();

            BitmapFrame frame = BitmapFrame.Create(uri, BitmapCreateOptions.DelayCreation | BitmapCreateOptions.IgnoreImageCache, BitmapCacheOption.None);
            imageInfo.Width = frame.PixelWidth;
            imageInfo.Height = frame.PixelHeight;
            imageInfo.Resolution = (int)Math.Round(frame.DpiX);
            imageInfo.ImgSource = bitmap;
            imageInfo.ImgSourceOriginal = bitmap;
        }

        /// <summary>
        /// A copy of the page with the rotate or flip chosen; the file is changed only when the
        /// edit is applied (RotateProcessing). Angles are clockwise.
        /// </summary>
        public static ImageInfo CreateRotateImage(ROTATE_TYPE rotateType, ImageInfo imageInfo)
        {
            ImageInfo rotateImage = imageInfo.Clone();
            rotateImage.Angle = 0;
            rotateImage.ScaleX = 1;
            rotateImage.ScaleY = 1;
            switch (rotateType)
            {
                case ROTATE_TYPE.ROTATE_LEFT:
                    rotateImage.Angle = -90;
                    break;
                case ROTATE_TYPE.ROTATE_RIGHT:
                    rotateImage.Angle = 90;
                    break;
                case ROTATE_TYPE.ROTATE_180:
                    rotateImage.Angle = 180;
                    break;
                case ROTATE_TYPE.FLIP_HORIZONTAL:
                    rotateImage.ScaleX = -1;
                    break;
                case ROTATE_TYPE.FLIP_VERTICAL:
                    rotateImage.ScaleY = -1;
                    break;
            }
            return rotateImage;
        }

        /// <summary>
        /// The size in inches of a picture of height x width pixels at resolution dpi.
        /// </summary>
        public static PageSize ConvertToInch(double height, double width, int resolution)
        {
            return new PageSize(width / resolution, height / resolution, Resources.UID_SCAN_CUSTOM, string.Empty, width, height);
        }

        /// <summary>
        /// The paper sizes of documentSizeBase that a source takes, its range given in thousandths
        /// of an inch as WIA gives it; the entry that keeps the page as scanned is left out.
        /// </summary>
        public static List<PageSize> CreateSourceDocumentSize(double maxHorizontal, double minHorizontal, double maxVertical, double minVertical, List<PageSize> documentSizeBase)
        {
            return documentSizeBase.Where(page => page.PageName != Constants.ORIGINAL
                && page.Width * 1000 >= minHorizontal && page.Width * 1000 <= maxHorizontal
                && page.Height * 1000 >= minVertical && page.Height * 1000 <= maxVertical).ToList();
        }

        /// <summary>
        /// The usual paper of this region: A4 where the metric system is used, else Letter.
        /// </summary>
        public static string GetPageNameFromLocale()
        {
            return RegionInfo.CurrentRegion.IsMetric ? Resources.UID_SCAN_A4 : Resources.UID_SCAN_LETTER;
        }

        #endregion

        #region Files

        /// <summary>
        /// The text with every match of the pattern replaced.
        /// </summary>
        public static string ReplaceSpecialCharacter(string text, string pattern, string replacement)
        {
            return Regex.Replace(text, pattern, replacement);
        }

        /// <summary>
        /// The folder for the scanned pages of a device (created if missing).
        /// </summary>
        public static string CreateFolderSaveImageWhenScanning(string folderName)
        {
            string folder = Path.Combine(ScanDataOriginal.CreateInstance().PathSaveImageWhenScan, folderName);
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Deletes the files in the folder (not its folders).
        /// </summary>
        public static void DeleteAllFile(string folder)
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                return;
            }
            foreach (string file in Directory.GetFiles(folder))
            {
                DeleteFile(file);
            }
        }

        /// <summary>
        /// When the file exists, changes path to the first free name "name(n).ext" in the folder.
        /// False when no name can be made.
        /// </summary>
        public static bool CreateNewFileNameInDirectory(ref string path, string folder)
        {
            try
            {
                string name = Path.GetFileNameWithoutExtension(path);
                string extension = Path.GetExtension(path);
                for (int index = 1; File.Exists(path); index++)
                {
                    path = Path.Combine(folder, name + "(" + index + ")" + extension);
                }
                return true;
            }
            catch (Exception ex)
            {
                DocumentDevicePortalLibrary.Common.Logger.WriteError(ex);
                return false;
            }
        }

        /// <summary>
        /// Checks a save before it is written: the page file must exist, the output path must be
        /// shorter than MAX_PATH and its folder must exist.
        /// </summary>
        public static SAVE_IMAGE_STATUS ValidateSaveScan(string inputFile, string outputFile)
        {
            if (!File.Exists(inputFile))
            {
                return SAVE_IMAGE_STATUS.SAVE_SCAN_ERROR;
            }
            if (outputFile.Length >= Constants.MAX_PATH)
            {
                return SAVE_IMAGE_STATUS.SCAN_NAME_TOO_LARGE;
            }
            if (!Directory.Exists(Path.GetDirectoryName(outputFile)))
            {
                return SAVE_IMAGE_STATUS.SAVE_SCAN_ERROR;
            }
            return SAVE_IMAGE_STATUS.SAVE_SCAN_SUCCESS;
        }

        /// <summary>
        /// Cancels the token source and puts a new one in its place.
        /// </summary>
        public static void CancelAndRefreshTokenSource(ref CancellationTokenSource tokenSource)
        {
            if (tokenSource != null)
            {
                tokenSource.Cancel();
                tokenSource.Dispose();
            }
            tokenSource = new CancellationTokenSource();
        }

        #endregion

        #region Progress dialog

        /// <summary>
        /// Shows progressDialog while a scan is saved; its Cancel button cancels the save.
        /// </summary>
        public static void ShowMessageProgress(bool isShowProgressBar)
        {
            progressDialog = new MessageBoxEx(new MessageBoxSettings
            {
                MessageType = MSG_TYPE.CANCEL,
                MessageHeader = MSG_HEADER.INFO,
                MessageContent = Resources.UID_SAVING,
                ShowProcessing = Visibility.Visible,
                ShowIconSource = Visibility.Collapsed,
                ParentWindow = Application.Current.MainWindow,
                isShowProgressBar = isShowProgressBar
            });
            MessageBoxEx dialog = progressDialog;
            dialog.actionStop = () =>
            {
                dialog.btnRight.IsEnabled = false;
                SaveCtrl.SaveTokenSource.Cancel();
            };
            dialog.Show();
        }

        /// <summary>
        /// Closes the progress dialog (from any thread).
        /// </summary>
        public static void CloseDialog()
        {
            if (progressDialog != null)
            {
                progressDialog.RequestClose();
            }
        }

        /// <summary>
        /// The windows of the program that are open besides the main window.
        /// </summary>
        public static int CountNumberOfWindow()
        {
            return Application.Current.Windows.OfType<Window>().Count(window => window != Application.Current.MainWindow && window.IsVisible);
        }

        #endregion
    }
}

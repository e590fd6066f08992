/*
 * Crops a scanned image file through a native routine, using a rectangle stored earlier by
 * SetCropInfo, so SetCropInfo must run before SaveImageTemp. Output goes to a sibling of the
 * original file, named from the image index. ImgInfo.PathImageEdit is kept pointing at the latest
 * good edit, or put back as it was when the crop fails.
 */
using System;
using System.IO;
using System.Windows;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using PrintScanHub.Common;

namespace PrintScanHub.Controller.PullScan
{
    public class CropProcessing : IFImageProcessing
    {
        /// <summary>
        /// Until SetCropInfo is called, this is the default Rect, which has zero size at (0,0).
        /// </summary>
        private Rect m_Rect;

        public void SetCropInfo(Rect rect)
        {
            m_Rect = rect;
        }

        public string SaveImageTemp(ImageInfo ImgInfo)
        {
            var previousEdit = ImgInfo.PathImageEdit;
            try
            {
                var fileCurrent = string.Empty;
                var isEdited = false;

                if (string.IsNullOrEmpty(ImgInfo.PathImageEdit))
                {
                    var fileInfoSource = new FileInfo(ImgInfo.PathImageOriginal);
                    // First edit: the original is the input and the output is named from the
                    // index. For example, original 3.jpg with Index 3 gives 3A.jpg in the same
                    // folder.
                    ImgInfo.PathImageEdit = Path.Combine(fileInfoSource.DirectoryName, ImgInfo.Index + "A" + fileInfoSource.Extension);
                    fileCurrent = ImgInfo.PathImageOriginal;
                }
                else
                {
                    isEdited = true;
                    fileCurrent = ImgInfo.PathImageEdit;
                    var fileInfoSource = new FileInfo(ImgInfo.PathImageOriginal);
                    // Later edits read the current edit file and write to the "AA" name. On
                    // success that file is renamed over the current one, so the edit path stays
                    // the same across edits.
                    ImgInfo.PathImageEdit = Path.Combine(fileInfoSource.DirectoryName, ImgInfo.Index + "AA" + fileInfoSource.Extension);
                }

                // Any leftover output from an earlier run is removed first; File.Delete does not
                // throw when the file is absent.
                File.Delete(ImgInfo.PathImageEdit);

                var code = CropImage(fileCurrent, ImgInfo.PathImageEdit);

                // A native result of 1 means success; any other result returns the image as it
                // was before this edit.
                if (code == 1 && isEdited)
                {
                    File.Delete(fileCurrent);
                    File.Move(ImgInfo.PathImageEdit, fileCurrent);
                    ImgInfo.PathImageEdit = fileCurrent;
                    return fileCurrent;
                }

                if (code == 1)
                {
                    return ImgInfo.PathImageEdit;
                }

                // On failure the edit path goes back to what it was before the call, and the
                // current image is returned.
                ImgInfo.PathImageEdit = previousEdit;
                return fileCurrent;
            }
            catch (Exception exception)
            {
                Logger.WriteError(exception);
                ImgInfo.PathImageEdit = previousEdit;
                // After an exception the edit path is restored, but the original image is
                // returned.
                return ImgInfo.PathImageOriginal;
            }
        }

        private int CropImage(string pathInput, string pathOutput)
        {
            // X and Y are truncated by the cast, while width and height are rounded. For example,
            // (10.7, 5.2, 99.5, 40.4) gives x 10, y 5, width 100 and height 40.
            int rectX = (int)m_Rect.X;
            int rectY = (int)m_Rect.Y;
            int cropWidth = (int)Math.Round(m_Rect.Width);
            int cropHeight = (int)Math.Round(m_Rect.Height);
            Logger.WriteInfo(LogMessage.SCAN_CROP_AREA, rectX, rectY, cropWidth, cropHeight);
            return NativeMethods.Wrc_CIP_Crop(pathInput, pathOutput, rectX, rectY, cropWidth, cropHeight, 1f, 1f);
        }
    }
}

/*
 * Flips or rotates a scanned image file through native routines. It uses the same "A"/"AA"
 * temp-file naming and edit-path bookkeeping as the crop step, so repeated edits keep one edit
 * file. SetCropInfo does nothing here.
 */
using System;
using System.IO;
using System.Windows;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using PrintScanHub.Common;

namespace PrintScanHub.Controller.PullScan
{
    public class RotateProcessing : IFImageProcessing
    {
        public string SaveImageTemp(ImageInfo ImgInfo)
        {
            // Returns null only for a null ImgInfo; a failed or empty edit returns the image as it
            // was, and an exception returns the original path.
            if (ImgInfo == null)
            {
                return null;
            }

            try
            {
                var fileCurrent = string.Empty;
                var isEdited = false;

                if (string.IsNullOrEmpty(ImgInfo.PathImageEdit))
                {
                    var fileInfoSource = new FileInfo(ImgInfo.PathImageOriginal);
                    ImgInfo.PathImageEdit = Path.Combine(fileInfoSource.DirectoryName, ImgInfo.Index + "A" + fileInfoSource.Extension);
                    fileCurrent = ImgInfo.PathImageOriginal;
                }
                else
                {
                    isEdited = true;
                    fileCurrent = ImgInfo.PathImageEdit;
                    var fileInfoSource = new FileInfo(ImgInfo.PathImageOriginal);
                    ImgInfo.PathImageEdit = Path.Combine(fileInfoSource.DirectoryName, ImgInfo.Index + "AA" + fileInfoSource.Extension);
                }

                File.Delete(ImgInfo.PathImageEdit);

                // Only one operation runs per call, chosen in this order: ScaleX of -1 flips with
                // true, ScaleY of -1 flips with false, and a nonzero Angle rotates. If none
                // applies, code stays 0 and the image is left unchanged. For example, ScaleX -1
                // with Angle 90 only flips.
                var code = 0;
                if (ImgInfo.ScaleX == -1)
                {
                    code = NativeMethods.Wrc_CIP_RotateFlip(fileCurrent, ImgInfo.PathImageEdit, true);
                }
                else if (ImgInfo.ScaleY == -1)
                {
                    code = NativeMethods.Wrc_CIP_RotateFlip(fileCurrent, ImgInfo.PathImageEdit, false);
                }
                else if (ImgInfo.Angle != 0)
                {
                    code = NativeMethods.Wrc_CIP_RotateLR(fileCurrent, ImgInfo.PathImageEdit, (float)ImgInfo.Angle);
                }

                // On a repeat edit, a successful result replaces the previous edit file under its
                // existing name.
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

                // After a failure, a repeat edit keeps its previous edit path, while a first edit
                // has its path cleared to null.
                ImgInfo.PathImageEdit = isEdited ? fileCurrent : null;
                return fileCurrent;
            }
            catch (Exception exception)
            {
                Logger.WriteError(exception);
                // The edit path is not restored here, so it keeps the new name assigned above.
                return ImgInfo.PathImageOriginal;
            }
        }

        /// <summary>
        /// Rotation needs no crop rectangle, so this member of the shared interface has no effect.
        /// </summary>
        public void SetCropInfo(Rect rect)
        {
        }
    }
}

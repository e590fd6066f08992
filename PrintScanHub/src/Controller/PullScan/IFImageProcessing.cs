using System.Windows;
using DocumentDevicePortalLibrary.Entities;

namespace PrintScanHub.Controller.PullScan
{
    /// <summary>
    /// An edit of a scanned page (crop or rotate) that writes the edited copy of its file.
    /// </summary>
    public interface IFImageProcessing
    {
        /// <summary>
        /// Writes the edited copy of the page and returns its path, or the original path when the
        /// edit failed.
        /// </summary>
        string SaveImageTemp(ImageInfo ImgInfo);

        /// <summary>
        /// The area to keep, in image pixels.
        /// </summary>
        void SetCropInfo(Rect rect);
    }
}

/*
 * Prepares the edit screen for a scanned page. It fills the rotate choices in the view model,
 * applies a rotate or crop to the current image, and rebuilds the list of document sizes offered
 * after a crop. SetImageEdit must supply the image before ImageProcessing runs, or ImageProcessing
 * works on an empty ImageInfo. Each successful edit replaces the stored image, so later edits
 * build on the last result. Every public method logs an exception and rethrows it to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentDevicePortalLibrary.Model.PullScan;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.ViewModel.PullScan;
using PrintScanHub.Common;
using DocumentDevicePortalLibrary.Common;
using PrintScanHub.Properties;
using System.Windows;
using System.IO;

namespace PrintScanHub.Controller.PullScan
{
    public class ScanEditCtrl
    {
        private ScanEdit m_ScanEdit = null;
        private ScanViewModel m_SanViewModel = null;
        /// <summary>
        /// Current image being edited; it starts as an empty ImageInfo and is replaced by
        /// SetImageEdit and by each successful ImageProcessing.
        /// </summary>
        private ImageInfo m_ImageInfo = new ImageInfo();
        /// <summary>
        /// Source of the base list of document sizes that CreateDocumentSizeWhenCrop filters.
        /// </summary>
        private DataObject.ScanDataOriginal scanDataOrginal = DataObject.ScanDataOriginal.CreateInstance();

        /// <summary>
        /// Set to false while ImageProcessing runs and back to true in its finally block, so
        /// IsEdited reads false only during an edit, including one that throws.
        /// </summary>
        private bool isEdited = true;

        public bool IsEdited { get { return isEdited; } }

        public ScanEditCtrl(ScanEdit scanEdit, ScanViewModel scanViewModel)
        {
            m_ScanEdit = scanEdit;
            m_SanViewModel = scanViewModel;
        }
        public void SetImageEdit(ImageInfo imgInfo)
        {
            m_ImageInfo = imgInfo;
        }

        public void CreateListRotate(ImageInfo imgInfo)
        {
            try
            {
                // Cleared first so that calling this again for another image does not add a second
                // set of entries.
                m_SanViewModel.RotateList.Clear();
                // The six entries are added in a fixed order: undo, left, right, 180, horizontal
                // flip, vertical flip; anything that picks an entry by position relies on this
                // order.
                m_SanViewModel.RotateList.Add(Utilities.CreateRotateImage(Enum.ROTATE_TYPE.ROTATE_UNDO, imgInfo));
                m_SanViewModel.RotateList.Add(Utilities.CreateRotateImage(Enum.ROTATE_TYPE.ROTATE_LEFT, imgInfo));
                m_SanViewModel.RotateList.Add(Utilities.CreateRotateImage(Enum.ROTATE_TYPE.ROTATE_RIGHT, imgInfo));
                m_SanViewModel.RotateList.Add(Utilities.CreateRotateImage(Enum.ROTATE_TYPE.ROTATE_180, imgInfo));
                m_SanViewModel.RotateList.Add(Utilities.CreateRotateImage(Enum.ROTATE_TYPE.FLIP_HORIZONTAL, imgInfo));
                m_SanViewModel.RotateList.Add(Utilities.CreateRotateImage(Enum.ROTATE_TYPE.FLIP_VERTICAL, imgInfo));
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                throw;
            }
        }
        /// <summary>
        /// Image Processing
        /// </summary>
        /// <param name="EditType"></param>
        /// <param name="rect"></param>
        /// <returns></returns>
        public ImageInfo ImageProcessing(Enum.EDIT_TYPE EditType, Rect rect)
        {
            try
            {
                isEdited = false;
                IFImageProcessing imgProcessing = null;
                string ImagePath = string.Empty;
                string PathImageTemp = string.Empty;
                // Any other edit type leaves ImagePath empty, so the method returns the stored
                // image unchanged.
                switch (EditType)
                {
                    case Enum.EDIT_TYPE.ROTATE:
                        //set
                        imgProcessing = new RotateProcessing();
                        // The processing is given a clone rather than the stored image, which is
                        // replaced only after a saved file is found.
                        ImagePath = imgProcessing.SaveImageTemp(m_ImageInfo.Clone());
                        break;
                    case Enum.EDIT_TYPE.CROP:
                        //set
                        imgProcessing = new CropProcessing();
                        imgProcessing.SetCropInfo(rect);
                        ImagePath = imgProcessing.SaveImageTemp(m_ImageInfo.Clone());
                        break;
                }

                //convert image path save again
                if (!string.IsNullOrEmpty(ImagePath) && File.Exists(ImagePath))
                {
                    // The saved temp file is decoded again at display size, then the original path
                    // and page index of the stored image are copied onto the result.
                    ImageInfo currentImageInfo = Utilities.BitmapImageFromUri(ImagePath, Enum.DECODEPIXEL.DISPLAY);
                    currentImageInfo.PathImageOriginal = m_ImageInfo.PathImageOriginal;
                    currentImageInfo.Index = m_ImageInfo.Index;
                    // Records an edit path only when processing wrote a file other than the
                    // original; an empty PathImageEdit marks an image still at its original.
                    currentImageInfo.PathImageEdit = (ImagePath != currentImageInfo.PathImageOriginal) ? ImagePath : string.Empty;
                    m_ImageInfo = currentImageInfo.Clone();
                }

                return m_ImageInfo;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                throw;
            }
            finally
            {
                isEdited = true;
            }
        }

        /// <summary>
        /// Lọc danh sách của documentsize scan nếu nó nhỏ hơn bề rộng hoặc bề ngang của image đưa vào 
        /// </summary>
        public void CreateDocumentSizeWhenCrop(double HeightImage, double WidthImage, int Res, double HeightOriginal, double WidthOriginal)
        {
            try
            {
                //method 1
                if (m_ScanEdit.DocumentSizeListCrop != null)
                {
                    m_ScanEdit.DocumentSizeListCrop.Clear();
                }
                else
                {
                    m_ScanEdit.DocumentSizeListCrop = new System.Collections.ObjectModel.ObservableCollection<PageSize>();
                }

                //method 2
                List<PageSize> listItemNeedRemove = new List<PageSize>();
                foreach (PageSize item in scanDataOrginal.DocumentSizeBase)
                {
                    // The entry named Constants.ORIGINAL is never kept; only the custom size added
                    // at the end describes the crop itself.
                    if (item.PageName != Constants.ORIGINAL)
                    {
                        // Keeps a size that fits the crop within 0.1 on one side and is strictly
                        // smaller on the other, e.g. a crop of 8.6 by 11.7 keeps 8.5 by 11.69,
                        // since 11.69 <= 11.8 and 8.5 < 8.6.
                        if (item.Height <= (HeightImage + 0.1) && item.Width < WidthImage)
                        {
                            listItemNeedRemove.Add(item);
                        }
                        else if (item.Width <= (WidthImage + 0.1) && item.Height < HeightImage)
                        {
                            listItemNeedRemove.Add(item);
                        }
                    }
                }
                if (listItemNeedRemove != null && listItemNeedRemove.Count() > 0)
                {
                    for (int i = 0; i < listItemNeedRemove.ToList().Count; i++)
                    {
                        PageSize item = listItemNeedRemove.ToList()[i];
                        // Pixel size is the size times Res, truncated; a height of 11 at Res 300
                        // gives 3300.
                        item.HeightPixel = (int)(item.Height * Res);
                        item.WidthPixel = (int)(item.Width * Res);
                        m_ScanEdit.DocumentSizeListCrop.Add(item);
                    }
                    listItemNeedRemove.Clear();
                }

                //method3
                PageSize page = new PageSize(WidthImage, HeightImage, Resources.UID_SCAN_CUSTOM,string.Empty,WidthOriginal,HeightOriginal);
                //add size custom
                m_ScanEdit.DocumentSizeListCrop.Add(page);
                m_ScanEdit.PageNameCurrentCrop = Resources.UID_SCAN_CUSTOM;

            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                throw;
            }
        }

    }
}

using System.Collections.ObjectModel;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;

namespace DocumentDevicePortalLibrary.Model.PullScan
{
    /// <summary>
    /// The crop choices of the scan page: the paper sizes that fit the page and the crop size in
    /// pixels.
    /// </summary>
    public class ScanEdit : PropertyChangedBase
    {
        #region Property

        /// <summary>
        /// Paper sizes the page can be cropped to; the last one is the custom size.
        /// </summary>
        public ObservableCollection<PageSize> DocumentSizeListCrop
        {
            get { return this._documentSizeListCrop; }
            set
            {
                this._documentSizeListCrop = value;
                this.OnPropertyChanged("DocumentSizeListCrop");
            }
        }
        private ObservableCollection<PageSize> _documentSizeListCrop = new ObservableCollection<PageSize>();

        public string PageNameCurrentCrop
        {
            get { return this._pageNameCurrentCrop; }
            set
            {
                this._pageNameCurrentCrop = value;
                this.OnPropertyChanged("PageNameCurrentCrop");
            }
        }
        private string _pageNameCurrentCrop = string.Empty;

        public double WidthCropPixel
        {
            get { return this._widthCropPixel; }
            set
            {
                this._widthCropPixel = value;
                this.OnPropertyChanged("WidthCropPixel");
            }
        }
        private double _widthCropPixel;

        public double HeightCropPixel
        {
            get { return this._heightCropPixel; }
            set
            {
                this._heightCropPixel = value;
                this.OnPropertyChanged("HeightCropPixel");
            }
        }
        private double _heightCropPixel;

        #endregion
    }
}

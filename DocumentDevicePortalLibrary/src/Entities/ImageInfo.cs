using DocumentDevicePortalLibrary.Common;

namespace DocumentDevicePortalLibrary.Entities
{
    /// <summary>
    /// One scanned page: its files, size, resolution, the rotate or flip chosen for it and the
    /// pictures shown for it.
    /// </summary>
    public class ImageInfo : PropertyChangedBase
    {
        #region Property

        /// <summary>
        /// Page number of the scan, from 1.
        /// </summary>
        public int Index
        {
            get { return this._index; }
            set
            {
                this._index = value;
                this.OnPropertyChanged("Index");
            }
        }
        private int _index;

        /// <summary>
        /// The file the scanner wrote.
        /// </summary>
        public string PathImageOriginal
        {
            get { return this._pathImageOriginal; }
            set
            {
                this._pathImageOriginal = value;
                this.OnPropertyChanged("PathImageOriginal");
            }
        }
        private string _pathImageOriginal = string.Empty;

        /// <summary>
        /// The edited copy, or empty when the page has none.
        /// </summary>
        public string PathImageEdit
        {
            get { return this._pathImageEdit; }
            set
            {
                this._pathImageEdit = value;
                this.OnPropertyChanged("PathImageEdit");
            }
        }
        private string _pathImageEdit = string.Empty;

        /// <summary>
        /// Width in pixels.
        /// </summary>
        public double Width
        {
            get { return this._width; }
            set
            {
                this._width = value;
                this.OnPropertyChanged("Width");
            }
        }
        private double _width;

        /// <summary>
        /// Height in pixels.
        /// </summary>
        public double Height
        {
            get { return this._height; }
            set
            {
                this._height = value;
                this.OnPropertyChanged("Height");
            }
        }
        private double _height;

        /// <summary>
        /// Resolution in DPI.
        /// </summary>
        public int Resolution
        {
            get { return this._resolution; }
            set
            {
                this._resolution = value;
                this.OnPropertyChanged("Resolution");
            }
        }
        private int _resolution;

        /// <summary>
        /// Rotation in degrees; 0 for none.
        /// </summary>
        public double Angle
        {
            get { return this._angle; }
            set
            {
                this._angle = value;
                this.OnPropertyChanged("Angle");
            }
        }
        private double _angle;

        /// <summary>
        /// -1 flips the page horizontally, 1 leaves it.
        /// </summary>
        public double ScaleX
        {
            get { return this._scaleX; }
            set
            {
                this._scaleX = value;
                this.OnPropertyChanged("ScaleX");
            }
        }
        private double _scaleX = 1;

        /// <summary>
        /// -1 flips the page vertically, 1 leaves it.
        /// </summary>
        public double ScaleY
        {
            get { return this._scaleY; }
            set
            {
                this._scaleY = value;
                this.OnPropertyChanged("ScaleY");
            }
        }
        private double _scaleY = 1;

        /// <summary>
        /// The picture shown for the page (a WPF ImageSource; this library holds no WPF reference).
        /// </summary>
        public object ImgSource
        {
            get { return this._imgSource; }
            set
            {
                this._imgSource = value;
                this.OnPropertyChanged("ImgSource");
            }
        }
        private object _imgSource;

        /// <summary>
        /// The picture of the page as scanned.
        /// </summary>
        public object ImgSourceOriginal
        {
            get { return this._imgSourceOriginal; }
            set
            {
                this._imgSourceOriginal = value;
                this.OnPropertyChanged("ImgSourceOriginal");
            }
        }
        private object _imgSourceOriginal;

        #endregion

        #region Method

        /// <summary>
        /// A new object with the same values; the pictures are shared.
        /// </summary>
        public ImageInfo Clone()
        {
            ImageInfo clone = new ImageInfo();
            clone.ResetInfo(this);
            return clone;
        }

        /// <summary>
        /// Takes every value of the given page, so views bound to this object show it.
        /// </summary>
        public void ResetInfo(ImageInfo imageInfo)
        {
            this.Index = imageInfo.Index;
            this.PathImageOriginal = imageInfo.PathImageOriginal;
            this.PathImageEdit = imageInfo.PathImageEdit;
            this.Width = imageInfo.Width;
            this.Height = imageInfo.Height;
            this.Resolution = imageInfo.Resolution;
            this.Angle = imageInfo.Angle;
            this.ScaleX = imageInfo.ScaleX;
            this.ScaleY = imageInfo.ScaleY;
            this.ImgSource = imageInfo.ImgSource;
            this.ImgSourceOriginal = imageInfo.ImgSourceOriginal;
        }

        #endregion
    }
}

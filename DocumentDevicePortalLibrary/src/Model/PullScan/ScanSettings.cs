using System.Collections.Generic;
using System.Collections.ObjectModel;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;

namespace DocumentDevicePortalLibrary.Model.PullScan
{
    /// <summary>
    /// What a scanner can do and what the user chose for it. The lists are filled from the
    /// scanner; the names ending in NameCurrent are the choices kept between runs.
    /// </summary>
    public class ScanSettings : PropertyChangedBase
    {
        #region Enum

        /// <summary>
        /// Paper sources; the value is the source index sent to the scanner.
        /// </summary>
        public enum SCAN_SOURCES
        {
            FLATBED = 0,
            SCANER_MODE_FEEDER = 1,
            SCANER_MODE_FEEDER_DUPLEX = 2,
        }

        /// <summary>
        /// Resolutions offered; the value is the DPI.
        /// </summary>
        public enum SCAN_RESOLUTION_LEVEL
        {
            RES_200_DPI = 200,
            RES_300_DPI = 300,
            RES_400_DPI = 400,
            RES_600_DPI = 600,
        }

        #endregion

        #region Property

        /// <summary>
        /// Name of the scanner shown on the page.
        /// </summary>
        public string DisplayName
        {
            get { return this._displayName; }
            set
            {
                this._displayName = value;
                this.OnPropertyChanged("DisplayName");
            }
        }
        private string _displayName = string.Empty;

        public string PhysicalDeviceID
        {
            get { return this._physicalDeviceID; }
            set
            {
                this._physicalDeviceID = value;
                this.OnPropertyChanged("PhysicalDeviceID");
            }
        }
        private string _physicalDeviceID = string.Empty;

        /// <summary>
        /// Device id of the scanner these settings belong to.
        /// </summary>
        public string ScannerID
        {
            get { return this._scannerID; }
            set
            {
                this._scannerID = value;
                this.OnPropertyChanged("ScannerID");
            }
        }
        private string _scannerID = string.Empty;

        public string ColorNameCurrent
        {
            get { return this._colorNameCurrent; }
            set
            {
                this._colorNameCurrent = value;
                this.OnPropertyChanged("ColorNameCurrent");
            }
        }
        private string _colorNameCurrent = string.Empty;

        public ColorSettings ColorCurrent
        {
            get { return this._colorCurrent; }
            set
            {
                this._colorCurrent = value;
                this.OnPropertyChanged("ColorCurrent");
            }
        }
        private ColorSettings _colorCurrent;

        public string SourceNameCurrent
        {
            get { return this._sourceNameCurrent; }
            set
            {
                this._sourceNameCurrent = value;
                this.OnPropertyChanged("SourceNameCurrent");
            }
        }
        private string _sourceNameCurrent = string.Empty;

        public Source SourceCurrent
        {
            get { return this._sourceCurrent; }
            set
            {
                this._sourceCurrent = value;
                this.OnPropertyChanged("SourceCurrent");
            }
        }
        private Source _sourceCurrent;

        public string ResolutionNameCurrent
        {
            get { return this._resolutionNameCurrent; }
            set
            {
                this._resolutionNameCurrent = value;
                this.OnPropertyChanged("ResolutionNameCurrent");
            }
        }
        private string _resolutionNameCurrent = string.Empty;

        public Resolution ResolutionCurrent
        {
            get { return this._resolutionCurrent; }
            set
            {
                this._resolutionCurrent = value;
                this.OnPropertyChanged("ResolutionCurrent");
            }
        }
        private Resolution _resolutionCurrent;

        public string PageNameCurrent
        {
            get { return this._pageNameCurrent; }
            set
            {
                this._pageNameCurrent = value;
                this.OnPropertyChanged("PageNameCurrent");
            }
        }
        private string _pageNameCurrent = string.Empty;

        public PageSize PageCurrent
        {
            get { return this._pageCurrent; }
            set
            {
                this._pageCurrent = value;
                this.OnPropertyChanged("PageCurrent");
            }
        }
        private PageSize _pageCurrent;

        /// <summary>
        /// Shown brightness; 0 is the scanner's default.
        /// </summary>
        public int BrightnessCurrent
        {
            get { return this._brightnessCurrent; }
            set
            {
                this._brightnessCurrent = value;
                this.OnPropertyChanged("BrightnessCurrent");
            }
        }
        private int _brightnessCurrent;

        /// <summary>
        /// Shown contrast; 0 is the scanner's default.
        /// </summary>
        public int ContrastCurrent
        {
            get { return this._contrastCurrent; }
            set
            {
                this._contrastCurrent = value;
                this.OnPropertyChanged("ContrastCurrent");
            }
        }
        private int _contrastCurrent;

        public ScanValueSettings BrightnessSettings
        {
            get { return this._brightnessSettings; }
            set
            {
                this._brightnessSettings = value;
                this.OnPropertyChanged("BrightnessSettings");
            }
        }
        private ScanValueSettings _brightnessSettings = new ScanValueSettings();

        public ScanValueSettings ContrastSettings
        {
            get { return this._contrastSettings; }
            set
            {
                this._contrastSettings = value;
                this.OnPropertyChanged("ContrastSettings");
            }
        }
        private ScanValueSettings _contrastSettings = new ScanValueSettings();

        /// <summary>
        /// Document size range of the flatbed.
        /// </summary>
        public ScanRange RangeFlatbed
        {
            get { return this._rangeFlatbed; }
            set
            {
                this._rangeFlatbed = value;
                this.OnPropertyChanged("RangeFlatbed");
            }
        }
        private ScanRange _rangeFlatbed = new ScanRange();

        /// <summary>
        /// Document size range of the feeder.
        /// </summary>
        public ScanRange RangeFeeder
        {
            get { return this._rangeFeeder; }
            set
            {
                this._rangeFeeder = value;
                this.OnPropertyChanged("RangeFeeder");
            }
        }
        private ScanRange _rangeFeeder = new ScanRange();

        /// <summary>
        /// Paper sizes the selected source takes.
        /// </summary>
        public ObservableCollection<PageSize> DocumentSizeList
        {
            get { return this._documentSizeList; }
            set
            {
                this._documentSizeList = value;
                this.OnPropertyChanged("DocumentSizeList");
            }
        }
        private ObservableCollection<PageSize> _documentSizeList = new ObservableCollection<PageSize>();

        /// <summary>
        /// Colour modes the scanner offers.
        /// </summary>
        public ObservableCollection<ColorSettings> ColorSettingList { get; private set; } = new ObservableCollection<ColorSettings>();

        /// <summary>
        /// Paper sources the scanner offers.
        /// </summary>
        public ObservableCollection<Source> SourceList { get; private set; } = new ObservableCollection<Source>();

        /// <summary>
        /// Resolutions offered for the selected source.
        /// </summary>
        public ObservableCollection<Resolution> ResolutionList { get; private set; } = new ObservableCollection<Resolution>();

        /// <summary>
        /// Resolutions of the flatbed.
        /// </summary>
        public ObservableCollection<Resolution> ResolutionForFlatbedList { get; private set; } = new ObservableCollection<Resolution>();

        /// <summary>
        /// Resolutions of the feeder.
        /// </summary>
        public ObservableCollection<Resolution> ResolutionForFeederList { get; private set; } = new ObservableCollection<Resolution>();

        #endregion

        #region Method

        /// <summary>
        /// A copy that shares nothing changeable with this object: its lists, ranges and
        /// brightness and contrast settings are its own.
        /// </summary>
        public ScanSettings Clone()
        {
            ScanSettings clone = new ScanSettings();
            clone.RestoreData(this);
            return clone;
        }

        /// <summary>
        /// Takes every value of the given settings. The lists of this object are kept and refilled,
        /// so views bound to them follow.
        /// </summary>
        public void RestoreData(ScanSettings scanSettings)
        {
            this.DisplayName = scanSettings.DisplayName;
            this.PhysicalDeviceID = scanSettings.PhysicalDeviceID;
            this.ScannerID = scanSettings.ScannerID;
            Refill(this.ColorSettingList, scanSettings.ColorSettingList);
            Refill(this.SourceList, scanSettings.SourceList);
            Refill(this.ResolutionList, scanSettings.ResolutionList);
            Refill(this.ResolutionForFlatbedList, scanSettings.ResolutionForFlatbedList);
            Refill(this.ResolutionForFeederList, scanSettings.ResolutionForFeederList);
            Refill(this.DocumentSizeList, scanSettings.DocumentSizeList);
            this.BrightnessSettings = scanSettings.BrightnessSettings.Clone();
            this.ContrastSettings = scanSettings.ContrastSettings.Clone();
            this.RangeFlatbed = scanSettings.RangeFlatbed.Clone();
            this.RangeFeeder = scanSettings.RangeFeeder.Clone();
            this.ColorNameCurrent = scanSettings.ColorNameCurrent;
            this.ColorCurrent = scanSettings.ColorCurrent;
            this.SourceNameCurrent = scanSettings.SourceNameCurrent;
            this.SourceCurrent = scanSettings.SourceCurrent;
            this.ResolutionNameCurrent = scanSettings.ResolutionNameCurrent;
            this.ResolutionCurrent = scanSettings.ResolutionCurrent;
            this.PageNameCurrent = scanSettings.PageNameCurrent;
            this.PageCurrent = scanSettings.PageCurrent;
            this.BrightnessCurrent = scanSettings.BrightnessCurrent;
            this.ContrastCurrent = scanSettings.ContrastCurrent;
        }

        /// <summary>
        /// Empties the lists read from the scanner, so that reading another scanner does not add
        /// to them. The choices are kept.
        /// </summary>
        public void Clear()
        {
            this.ColorSettingList.Clear();
            this.SourceList.Clear();
            this.ResolutionList.Clear();
            this.ResolutionForFlatbedList.Clear();
            this.ResolutionForFeederList.Clear();
            this.DocumentSizeList.Clear();
        }

        private static void Refill<T>(ObservableCollection<T> target, IEnumerable<T> items)
        {
            target.Clear();
            foreach (T item in items)
            {
                target.Add(item);
            }
        }

        #endregion
    }
}

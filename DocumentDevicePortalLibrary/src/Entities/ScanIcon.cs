using DocumentDevicePortalLibrary.Common;

namespace DocumentDevicePortalLibrary.Entities
{
    /// <summary>
    /// One scanner offered on the scan page.
    /// </summary>
    public class ScanIcon : PropertyChangedBase
    {
        public ScanIcon(string deviceId, string name)
        {
            this.DeviceID = deviceId;
            this._name = name;
        }

        public string DeviceID { get; private set; }

        /// <summary>
        /// Shown name; it changes when the scanner is renamed.
        /// </summary>
        public string Name
        {
            get { return this._name; }
            set
            {
                this._name = value;
                this.OnPropertyChanged("Name");
            }
        }
        private string _name;
    }
}

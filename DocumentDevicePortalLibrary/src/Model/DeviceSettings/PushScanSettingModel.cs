using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;

namespace DocumentDevicePortalLibrary.Model.DeviceSettings
{
    /// <summary>
    /// Holds the push-scan setting that the push-scan view binds.
    /// </summary>
    public class PushScanSettingModel : PropertyChangedBase
    {
        private PushScanSetting m_PushScanSetting;

        public PushScanSetting pushScanSetting
        {
            get { return m_PushScanSetting; }
            // The change is raised on every set, even when the same setting is assigned again.
            set
            {
                m_PushScanSetting = value;
                OnPropertyChanged("pushScanSetting");
            }
        }
    }
}

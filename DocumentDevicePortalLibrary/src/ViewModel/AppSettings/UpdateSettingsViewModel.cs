using DocumentDevicePortalLibrary.Common;

namespace DocumentDevicePortalLibrary.ViewModel.AppSettings
{
    /// <summary>
    /// The important-notice settings window: whether notices are checked automatically.
    /// </summary>
    public class UpdateSettingsViewModel : PropertyChangedBase
    {
        public UpdateSettings updateSettings { get; private set; }

        /// <summary>
        /// Takes the setting as stored ("True" or "False").
        /// </summary>
        public UpdateSettingsViewModel(string isAutoMonitorUpdateInfo)
        {
            this.updateSettings = new UpdateSettings();
            this.updateSettings.IsAutoMonitorUpdateInfo = "True".Equals(isAutoMonitorUpdateInfo);
        }
    }

    /// <summary>
    /// The values the important-notice settings window binds.
    /// </summary>
    public class UpdateSettings : PropertyChangedBase
    {
        private bool m_IsAutoMonitorUpdateInfo;

        public bool IsAutoMonitorUpdateInfo
        {
            get { return m_IsAutoMonitorUpdateInfo; }
            set
            {
                m_IsAutoMonitorUpdateInfo = value;
                OnPropertyChanged("IsAutoMonitorUpdateInfo");
            }
        }
    }
}

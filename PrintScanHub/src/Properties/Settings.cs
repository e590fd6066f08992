using PrintScanHub.Common;
using System.Configuration;

namespace PrintScanHub.Properties
{
    /// <summary>
    /// The user's settings, kept in user.config by PortableSettingsProviderEx. SNMPSettings,
    /// DefaultScanIcon, IdentificationSettings, ImportantNoticeSettings and ScanIconSettingCurrent
    /// are written from, and read into, the static lists that the provider names; their own values
    /// stay empty.
    /// </summary>
    [SettingsProvider(typeof(PortableSettingsProviderEx))]
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        #region Monitoring

        /// <summary>
        /// "On" or "Off": print jobs are monitored, and the program stays in the notification
        /// area when its window closes.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("On")]
        public string IsMonitorPrintJob
        {
            get { return (string)this["IsMonitorPrintJob"]; }
            set { this["IsMonitorPrintJob"] = value; }
        }

        /// <summary>
        /// "True" or "False": important notices are checked on a timer.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public string IsAutoMonitorUpdateInfo
        {
            get { return (string)this["IsAutoMonitorUpdateInfo"]; }
            set { this["IsAutoMonitorUpdateInfo"] = value; }
        }

        /// <summary>
        /// Minutes after which a device that does not answer is given up.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("5")]
        public int RetryTimes
        {
            get { return (int)this["RetryTimes"]; }
            set { this["RetryTimes"] = value; }
        }

        /// <summary>
        /// Minutes between two full refreshes of the device status.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("5")]
        public int MonitoringIntervalTime
        {
            get { return (int)this["MonitoringIntervalTime"]; }
            set { this["MonitoringIntervalTime"] = value; }
        }

        /// <summary>
        /// Days a job stays in a device's job history.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("30")]
        public int MaxJobDay
        {
            get { return (int)this["MaxJobDay"]; }
            set { this["MaxJobDay"] = value; }
        }

        /// <summary>
        /// Jobs kept in a device's job history.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("100")]
        public int MaxJobNumber
        {
            get { return (int)this["MaxJobNumber"]; }
            set { this["MaxJobNumber"] = value; }
        }

        #endregion

        #region Cloud

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool KeepMeLoggedIn
        {
            get { return (bool)this["KeepMeLoggedIn"]; }
            set { this["KeepMeLoggedIn"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string RefreshToken
        {
            get { return (string)this["RefreshToken"]; }
            set { this["RefreshToken"] = value; }
        }

        #endregion

        #region Devices and scan

        /// <summary>
        /// PhysicalDeviceID of the default device.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string DefaultDevice
        {
            get { return (string)this["DefaultDevice"]; }
            set { this["DefaultDevice"] = value; }
        }

        /// <summary>
        /// "0" for HTTP, "1" for HTTPS to a device's web page.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public string DeviceConnectionMethod
        {
            get { return (string)this["DeviceConnectionMethod"]; }
            set { this["DeviceConnectionMethod"] = value; }
        }

        /// <summary>
        /// Folder of push scans.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string DefaultScanFolder
        {
            get { return (string)this["DefaultScanFolder"]; }
            set { this["DefaultScanFolder"] = value; }
        }

        /// <summary>
        /// After a push scan: 1 opens the scan in the viewer, 2 opens its folder.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int ActionAfterScan
        {
            get { return (int)this["ActionAfterScan"]; }
            set { this["ActionAfterScan"] = value; }
        }

        #endregion

        #region Kept from static lists

        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
        public string SNMPSettings
        {
            get { return (string)this["SNMPSettings"]; }
            set { this["SNMPSettings"] = value; }
        }

        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
        public string DefaultScanIcon
        {
            get { return (string)this["DefaultScanIcon"]; }
            set { this["DefaultScanIcon"] = value; }
        }

        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
        public string IdentificationSettings
        {
            get { return (string)this["IdentificationSettings"]; }
            set { this["IdentificationSettings"] = value; }
        }

        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
        public string ImportantNoticeSettings
        {
            get { return (string)this["ImportantNoticeSettings"]; }
            set { this["ImportantNoticeSettings"] = value; }
        }

        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
        public string ScanIconSettingCurrent
        {
            get { return (string)this["ScanIconSettingCurrent"]; }
            set { this["ScanIconSettingCurrent"] = value; }
        }

        #endregion
    }
}

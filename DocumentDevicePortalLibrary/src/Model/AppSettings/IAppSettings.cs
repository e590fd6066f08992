namespace DocumentDevicePortalLibrary.Model.AppSettings
{
    /// <summary>
    /// To manager app settings.
    /// </summary>
    public interface IAppSettings
    {
        /// <summary>
        /// to read AppSettings from File.config
        /// </summary>
        PrintJobMonitoringSettings GetSettingFromFileConfig();
    }
}

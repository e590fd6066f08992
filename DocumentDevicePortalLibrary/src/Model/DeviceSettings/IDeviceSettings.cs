namespace DocumentDevicePortalLibrary.Model.DeviceSettings
{
    using DocumentDevicePortalLibrary.Entities;
    using DocumentDevicePortalLibrary.Model.Device;

    /// <summary>
    /// Interface to access device setting
    /// </summary>
    public interface IDeviceSettings
    {
        /// <summary>
        /// to read AppSettings from File.config
        /// </summary>
        
        PushScanSetting GetSettingFromFileConfig();
    }
}

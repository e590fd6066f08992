/*
 * Backs a push-scan settings dialog. It pairs a PushScanSettingModel, created in the constructor,
 * with an IDeviceSettings source. A caller must assign that source before
 * SetDefaultPushScanSettings reads the file configuration into the model.
 */
using DocumentDevicePortalLibrary.Common;

namespace DocumentDevicePortalLibrary.ViewModel.DeviceSettings
{
    /// <summary>
    /// PfushScanSetting ViewModel
    /// </summary>
    public class PushScanSettingViewModel : PropertyChangedBase
    {
        /// <summary>
        /// PushScanSettingModel.
        /// </summary>
        public DocumentDevicePortalLibrary.Model.DeviceSettings.PushScanSettingModel pushScanSettingModel
        {
            get;
            set;
        }

        /// <summary>
        /// IFDevicesettings.
        /// </summary>
        public DocumentDevicePortalLibrary.Model.DeviceSettings.IDeviceSettings IFdeviceSettings
        {
            get;
            set;
        }

        /// <summary>
        /// None of these auto-properties raise PropertyChanged, so a bound view is not notified
        /// when they change.
        /// </summary>
        public string DialogTitleName
        {
            get;
            set;
        }

        public string DialogName
        {
            get;
            set;
        }
        /// <summary>
        /// Default constructor.
        /// </summary>
        public PushScanSettingViewModel()
        {
            // The model is built here so it exists before anything fills it; IFdeviceSettings
            // stays null until a caller assigns it.
            pushScanSettingModel = new DocumentDevicePortalLibrary.Model.DeviceSettings.PushScanSettingModel();
        }

        /// <summary>
        /// SetPushScanSetting.
        /// </summary>
        public void SetDefaultPushScanSettings()
        {
            this.pushScanSettingModel.pushScanSetting = this.IFdeviceSettings.GetSettingFromFileConfig();
        }
    }
}

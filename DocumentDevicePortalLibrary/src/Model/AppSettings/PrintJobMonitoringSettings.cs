namespace DocumentDevicePortalLibrary.Model.AppSettings
{
    /// <summary>
    /// The print-job monitoring settings read through IAppSettings.
    /// </summary>
    public class PrintJobMonitoringSettings
    {
    }
}

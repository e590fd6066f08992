namespace DocumentDevicePortalLibrary.Model.CloudService
{
    /// <summary>
    /// Values sent with every cloud request, and the base address of the cloud service.
    /// </summary>
    public class CloudSettings
    {
        public string Languages { get; set; }

        public string Location { get; set; }

        public string VenderId { get; set; }

        public string DeviceId { get; set; }

        public string BaseClouldPath { get; set; }

        /// <summary>
        /// Model of the scanner in use.
        /// </summary>
        public string ModelName { get; set; }
    }
}

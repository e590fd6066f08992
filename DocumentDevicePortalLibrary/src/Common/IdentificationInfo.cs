namespace DocumentDevicePortalLibrary.Common
{
    /// <summary>
    /// A device's product code, serial number and firmware version.
    /// </summary>
    public class IdentificationInfo
    {
        public string ProductionCode { get; private set; } = string.Empty;

        public string SerialNo { get; private set; } = string.Empty;

        public string FWVersion { get; private set; } = string.Empty;

        /// <summary>
        /// Null arguments become empty strings, so the properties are never null.
        /// </summary>
        public void UpdateStatus(string productionCode, string serialNo, string fwVersion)
        {
            this.ProductionCode = productionCode ?? string.Empty;
            this.SerialNo = serialNo ?? string.Empty;
            this.FWVersion = fwVersion ?? string.Empty;
        }

        /// <summary>
        /// Valid once a product code is known.
        /// </summary>
        public bool HasValidValue()
        {
            return !string.IsNullOrEmpty(this.ProductionCode);
        }

        /// <summary>
        /// A null source leaves the current values as they are.
        /// </summary>
        public void Copy(IdentificationInfo source)
        {
            if (source == null)
            {
                return;
            }
            this.UpdateStatus(source.ProductionCode, source.SerialNo, source.FWVersion);
        }

        /// <summary>
        /// Afterwards HasValidValue returns false.
        /// </summary>
        public void DeleteStatus()
        {
            this.UpdateStatus(string.Empty, string.Empty, string.Empty);
        }
    }
}

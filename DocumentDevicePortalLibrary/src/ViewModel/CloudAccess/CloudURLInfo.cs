namespace DocumentDevicePortalLibrary.ViewModel.CloudAccess
{
    /// <summary>
    /// An account page of the cloud service: its address and the label shown for it.
    /// </summary>
    public class CloudURLInfo
    {
        public CloudURLInfo(string url, string displayName)
        {
            this.URL = url;
            this.DisplayName = displayName;
        }

        public string URL { get; private set; }

        public string DisplayName { get; private set; }
    }
}

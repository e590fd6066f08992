namespace DocumentDevicePortalLibrary.Model.PullScan
{
    /// <summary>
    /// A place a scan can be saved to: this computer (a folder) or a cloud service.
    /// </summary>
    public class SaveTo
    {
        public SaveTo(string saveToName, string saveToDes, DocumentDevicePortalLibrary.Entities.CloudService cloud = null, string mPathSaveImage = null)
        {
            this.SaveToName = saveToName;
            this.SaveToDes = saveToDes;
            this.Cloud = cloud;
            this.PathSaveImage = mPathSaveImage;
        }

        /// <summary>
        /// Name shown for the destination.
        /// </summary>
        public string SaveToName { get; private set; }

        /// <summary>
        /// The local destination's key, or the id of the cloud service.
        /// </summary>
        public string SaveToDes { get; private set; }

        /// <summary>
        /// The cloud service, or null for the local destination.
        /// </summary>
        public DocumentDevicePortalLibrary.Entities.CloudService Cloud { get; private set; }

        /// <summary>
        /// Folder of the local destination.
        /// </summary>
        public string PathSaveImage { get; set; }
    }
}

using System.Collections.Generic;
using DocumentDevicePortalLibrary.Model.CloudService;

namespace DocumentDevicePortalLibrary.Entities
{
    /// <summary>
    /// One cloud service the user can save to, with the folder chain chosen on it.
    /// </summary>
    public class CloudService
    {
        #region Constructor

        public CloudService(Service serviceInfo)
        {
            this.ServiceInfo = serviceInfo;
            this.ListDirectoryOnCloud = new List<DirectoryOnCloud>();
        }

        #endregion

        #region Property

        /// <summary>
        /// The service as the server lists it.
        /// </summary>
        public Service ServiceInfo { get; set; }

        /// <summary>
        /// First folder of the chosen chain; null stands for the root container.
        /// </summary>
        public DirectoryOnCloud CurrentDirectory { get; set; }

        /// <summary>
        /// Folders listed in the root container.
        /// </summary>
        public List<DirectoryOnCloud> ListDirectoryOnCloud { get; set; }

        #endregion
    }
}

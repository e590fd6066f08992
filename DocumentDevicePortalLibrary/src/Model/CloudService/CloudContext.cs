using System.Net;

using DocumentDevicePortalLibrary.Entities;

namespace DocumentDevicePortalLibrary.Model.CloudService
{
    /// <summary>
    /// WebAPIContext
    /// </summary>
    public class CloudContext
    {
        /// <summary>
        /// Created once, when the type is first used; every caller shares this one instance and its
        /// settable members.
        /// </summary>
        private static CloudContext current = new CloudContext();
        /// <summary>
        /// Context
        /// When app is started, only one instance of the context is created.
        /// </summary>
        public static CloudContext Current
        {
            get { return current; }
        }

        /// <summary>
        /// Credentials
        /// </summary>
        public ICredentials Credentials { get; set; }

        /// <summary>
        /// Proxy
        /// </summary>
        public IWebProxy Proxy { get; set; }

        /// <summary>
        /// Services
        /// </summary>
        public ListService Services { get; set; }

        /// <summary>
        /// Settings
        /// </summary>
        public CloudSettings Settings { get; set; }

        /// <summary>
        /// UserName
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Password
        /// </summary>
        public string Password { get; set; }
    }

}

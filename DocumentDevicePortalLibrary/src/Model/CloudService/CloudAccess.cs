using System;
using System.Collections.Generic;

namespace DocumentDevicePortalLibrary.Model.CloudService
{
    /// <summary>
    /// The user's cloud session as the app sees it: the access in use, the sign-in state, the
    /// user's name and the services found at sign-in.
    /// </summary>
    public class CloudAccess
    {
        #region Enum

        /// <summary>
        /// Sign-in state. AVAILABLE is the signed-in state and UNAVAILABLE the signed-out one, as
        /// the scan page names them.
        /// </summary>
        public enum ACCESS_STATUS
        {
            LOGOFF = 0,
            LOGON = 1,
            INITERROR = 2,
            AVAILABLE = LOGON,
            UNAVAILABLE = LOGOFF,
        }

        #endregion

        #region Constructor

        public CloudAccess(ICloudBridgeAccess cloudBridgeAccess)
        {
            this.CloudBridgeAccess = cloudBridgeAccess;
            this.ListCloudService = new List<Entities.CloudService>();
            // An access that already holds tokens (a kept sign-in) starts signed in.
            this.AccessStatus = cloudBridgeAccess.GetTokenInfo() != null ? ACCESS_STATUS.LOGON : ACCESS_STATUS.LOGOFF;
            this.UserID = string.Empty;
        }

        #endregion

        #region Property

        public ICloudBridgeAccess CloudBridgeAccess { get; private set; }

        /// <summary>
        /// Services of the signed-in user.
        /// </summary>
        public List<Entities.CloudService> ListCloudService { get; private set; }

        /// <summary>
        /// Name shown for the user.
        /// </summary>
        public string UserID { get; set; }

        public ACCESS_STATUS AccessStatus { get; set; }

        /// <summary>
        /// When the services were last read, or null when they were not.
        /// </summary>
        public DateTime? TimeCloudConnected { get; set; }

        /// <summary>
        /// True when the session came from a kept sign-in.
        /// </summary>
        public bool HasKeepData { get; set; }

        /// <summary>
        /// Result of the last sign-in window.
        /// </summary>
        public LoginErrorCode LoginErrorCode { get; set; }

        #endregion

        #region Method

        /// <summary>
        /// Hands the tokens of a sign-in to the access; the state becomes LOGON once the user's
        /// data has been read.
        /// </summary>
        public void LogOn(CloudTokenInfo tokenInfo)
        {
            this.CloudBridgeAccess.SetTokenInfo(tokenInfo);
        }

        /// <summary>
        /// Drops the tokens and the user's data.
        /// </summary>
        public void LogOut()
        {
            this.CloudBridgeAccess.Clear();
            this.AccessStatus = ACCESS_STATUS.LOGOFF;
            this.UserID = string.Empty;
            this.TimeCloudConnected = null;
            this.ListCloudService.Clear();
        }

        #endregion
    }
}

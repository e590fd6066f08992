namespace DocumentDevicePortalLibrary.Model.Device
{
    /// <summary>
    /// Device's communication status
    /// </summary>
    public enum SERVERSTATUS
    {
        /// <summary>
        /// Http status not define
        /// </summary>
        NOTDEFINE,
        /// <summary>
        /// Http status successfully  
        /// </summary>
        SUCCESSFULLY,
        /// <summary>
        /// Http status false
        /// </summary>
        FALSE,
        /// <summary>
        /// Http status access error
        /// </summary>
        ACCESSERROR,
        /// <summary>
        /// Http status file not exist
        /// </summary>
        FILENOTEXIST,
        /// <summary>
        /// Http status wrong username or password
        /// </summary>
        WRONG_USERNAME_OR_PASSWORD,
        /// <summary>
        /// Http status unauthorized
        /// </summary>
        UNAUTHORIZED,
        /// <summary>
        /// Http status normally connection
        /// </summary>
        NORMAL_CONNECTION,
        /// <summary>
        /// Http status fobidden
        /// </summary>
        FORBIDDEN,
        /// <summary>
        /// File does not need to be downloaded
        /// </summary>
        FILE_NOT_NEED_TOBE_DOWNLOAD,
        /// <summary>
        /// Http status file need to be downloaded
        /// </summary>
        FILE_NEED_TOBE_DOWNLOAD,
        /// <summary>
        /// Http status is disconnected
        /// </summary>
        DISCONNECTED,
        /// <summary>
        /// Http status client error 
        /// </summary>
        CLIENT_ERROR,
        /// <summary>
        /// Http status server error
        /// </summary>
        SERVER_ERROR,
        /// <summary>
        /// Http status proxy authentication required
        /// </summary>
        PROXY_AUTHENTICATION_REQUIRED,
        OK = SUCCESSFULLY,
        PROXY_AUTHO_FAIL = PROXY_AUTHENTICATION_REQUIRED
    }
}

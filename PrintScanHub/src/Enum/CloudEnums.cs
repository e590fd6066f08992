namespace PrintScanHub.Enum
{
    #region Cloud access

    /// <summary>
    /// Result of a cloud call. Download results carry it as an int: 0 is success, and DownloadCtrl's
    /// own -1 (no network) and -6 (failed) are NETWORK_DOWN and UNDEFINE.
    /// </summary>
    public enum LIEA_ERROR_CODE
    {
        NO_ERROR = 0,
        NETWORK_DOWN = -1,
        NETWORK_ERROR = -2,
        UNAUTHORIZED_UP = -3,
        UNAUTHORIZED_LOCAL = -4,
        DISK_FULL = -5,
        UNDEFINE = -6,
        CANCEL = -7,
        CANCEL_DOWNLOAD = -8,
        REFRESH_TOKEN_FAILD = -9,
        TOKEN_EXPIRED = -10,
        AccessSP_ERROR = -11,
        ERRORS_FROM_SERVICE = -12,
        OTHER = -13
    }

    /// <summary>
    /// Result of a sign-in. The first five equal the values of the library's LoginErrorCode, which
    /// is cast to this enum.
    /// </summary>
    public enum LIEA_LOGIN_ERROR_CODE
    {
        SUCCESS = 0,
        CANCEL = 1,
        SETTINGS_ERROR = 2,
        AUTHEN_ERROR = 3,
        OTHER_ERROR = 4,
        NETWORK_ERROR,
        LOGIN_AUTHEN_METHOD_CHANGED,
        ERRORS_FROM_SERVICE,
        REFRESH_TOKEN_FAILD
    }

    /// <summary>
    /// Processor architecture sent in the device id; the names are sent as they are.
    /// </summary>
    public enum Platform
    {
        x86,
        ARM,
        IA64,
        x64,
        Unknown
    }

    /// <summary>
    /// What a download does with the files (DownloadData.Type).
    /// </summary>
    public enum DOWNLOAD_TYPE
    {
        PDF,
        FOLDER,
        EMAIL
    }

    #endregion
}

namespace DocumentDevicePortalLibrary.Model.CloudService
{
    /// <summary>
    /// Result of the sign-in window. The app casts it to its LIEA_LOGIN_ERROR_CODE, so each value
    /// equals the one of the member named in its comment.
    /// </summary>
    public enum LoginErrorCode
    {
        LIEA_SUCCESS = 0, // SUCCESS
        LIEA_CANCEL = 1, // CANCEL
        LIEA_UNAVAILABLE = 2, // SETTINGS_ERROR
        LIEA_ERROR_AUTH = 3, // AUTHEN_ERROR
        LIEA_ERROR = 4, // OTHER_ERROR
    }
}

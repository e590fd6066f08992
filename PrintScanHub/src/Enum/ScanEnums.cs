namespace PrintScanHub.Enum
{
    #region Scanner

    /// <summary>
    /// The codes that WIA.dll returns on connect and sends through its error-code callback while
    /// it scans. The WIA_ERROR_* values are the low words of the WIA HRESULTs; besides these the
    /// callback sends 100 when the scan is done and 120 before each next feeder page. The MSG_* and
    /// IDS_* values are the program's own and are never sent.
    /// </summary>
    public enum SCANERRORCODE
    {
        MSG_WIA_NONE = -1,
        WIA = 0,
        WIA_ERROR_GENERAL_ERROR = 1,
        WIA_ERROR_PAPER_JAM = 2,
        WIA_ERROR_PAPER_EMPTY = 3,
        WIA_ERROR_PAPER_PROBLEM = 4,
        WIA_ERROR_OFFLINE = 5,
        WIA_ERROR_BUSY = 6,
        WIA_ERROR_WARMING_UP = 7,
        WIA_ERROR_USER_INTERVENTION = 8,
        WIA_ERROR_ITEM_DELETED = 9,
        WIA_ERROR_DEVICE_COMMUNICATION = 10,
        WIA_ERROR_INVALID_COMMAND = 11,
        WIA_ERROR_INCORRECT_HARDWARE_SETTING = 12,
        WIA_ERROR_DEVICE_LOCKED = 13,
        WIA_ERROR_EXCEPTION_IN_DRIVER = 14,
        WIA_ERROR_INVALID_DRIVER_RESPONSE = 15,
        WIA_S_NO_DEVICE_AVAILABLE = 21,
        WIA_ERROR_COVER_OPEN = 22,
        WIA_ERROR_LAMP_OFF = 23,
        WIA_ERROR_DESTINATION = 24,
        WIA_ERROR_NETWORK_RESERVATION_FAILED = 25,
        WIA_ERROR_MULTI_FEED = 32,
        WIA_ERROR_MAXIMUM_PRINTER_ENDORSER_COUNTER = 33,
        WIA_STOP_SCANNING = 110,
        MSG_WIA_ERROR_CONNECT = 130,
        MSG_WIA_ERROR_OTHER = 131,
        MSG_CANT_SCAN_NOW = 132,
        IDS_CONTENT_INSUFFICIENT = 133
    }

    #endregion

    #region Edit and preview

    /// <summary>
    /// The width a page picture is decoded at: SCAN for the thumbnails, DISPLAY for the preview.
    /// </summary>
    public enum DECODEPIXEL
    {
        SCAN,
        DISPLAY
    }

    /// <summary>
    /// The rotate and flip choices of the edit panel, in the order of its list.
    /// </summary>
    public enum ROTATE_TYPE
    {
        ROTATE_UNDO,
        ROTATE_LEFT,
        ROTATE_RIGHT,
        ROTATE_180,
        FLIP_HORIZONTAL,
        FLIP_VERTICAL
    }

    /// <summary>
    /// The kind of an edit of a scanned page.
    /// </summary>
    public enum EDIT_TYPE
    {
        ROTATE,
        CROP
    }

    /// <summary>
    /// How the crop frame is laid: as it was, with a new rectangle, or fitted to a paper size.
    /// </summary>
    public enum SCAN_CROP_MODE
    {
        NORMAL,
        NORMAL_CHANGE_RECT,
        AUTO_CHANGE_RECT
    }

    #endregion

    #region Save

    /// <summary>
    /// The result of a save or upload; OK is the same value as SAVE_SCAN_SUCCESS.
    /// </summary>
    public enum SAVE_IMAGE_STATUS
    {
        SAVE_SCAN_SUCCESS,
        OK = SAVE_SCAN_SUCCESS,
        SAVE_SCAN_ERROR,
        CANCEL,
        OTHER,
        NETWORK_ERROR,
        OUT_OF_MEMORY,
        SCAN_NAME_TOO_LARGE,
        REFRESH_TOKEN_FAILD,
        LOGOUT = REFRESH_TOKEN_FAILD,
        UPLOAD_ERROR,
        UPLOAD_OTHER,
        UPLOAD_SERVER_ERROR,
        ERRORS_FROM_SERVICE
    }

    /// <summary>
    /// The state of the cloud entries of the save-to list.
    /// </summary>
    public enum CLOUD_LOAD_STEP
    {
        LOADING,
        SUCCESS,
        ERROR
    }

    #endregion
}

namespace PrintScanHub.Enum
{
    #region Printer status

    /// <summary>
    /// State of one toner (supply) row, from the supply status of the USB status report.
    /// </summary>
    public enum TONERTYPE
    {
        NORMAL,
        PREPARING,
        CHARGE,
        REPLACE,
        NOTSET,
        UNKNOWN
    }

    /// <summary>
    /// State of one paper tray row, from the level and status of the USB status report.
    /// </summary>
    public enum TRAYTYPE
    {
        OTHER,
        NORMAL,
        SETPAPER,
        MANUALFEED,
        UNKNOWN
    }

    #endregion

    #region Push scan settings

    /// <summary>
    /// Result of checking and saving the push-scan folder.
    /// </summary>
    public enum PUSH_SCAN_SETTING_ERROR_CODE
    {
        NOT_ERROR,
        PATH_EMPTY,
        PATH_NOT_EXIST,
        PATH_TOO_LARGE,
        NO_PERMISSION,

        // The name the push-scan page tests for success.
        NONE = NOT_ERROR
    }

    /// <summary>
    /// What opens after a push scan: the value kept in Settings.ActionAfterScan.
    /// </summary>
    public enum PUSH_SCAN_SETTING_OPEN_ACTION
    {
        VIEWER = 1,
        EXPLORER = 2
    }

    #endregion
}

namespace PrintScanHub.Enum
{
    #region Message box

    /// <summary>
    /// The buttons that MessageBoxEx shows.
    /// </summary>
    public enum MSG_TYPE
    {
        OK,
        OK_Cancel,
        YES_NO,
        CANCEL,
        CLOSE
    }

    /// <summary>
    /// The header (title and icon) that MessageBoxEx shows; CUSTOM takes the text of
    /// MessageBoxSettings.CustomHeader.
    /// </summary>
    public enum MSG_HEADER
    {
        INFO,
        WARNING,
        ERROR,
        CONFIRM,
        CUSTOM
    }

    /// <summary>
    /// The button that closed MessageBoxEx.
    /// </summary>
    public enum MSG_RESULT
    {
        OK,
        NO,
        CANCEL,
        YES
    }

    #endregion

    #region Windows

    /// <summary>
    /// Geo types of kernel32's GetUserGeoID and GetGeoInfo (the Win32 values).
    /// </summary>
    public enum SYSGEOTYPE
    {
        GEO_RFC1766 = 4,
        GEOCLASS_NATION = 16
    }

    /// <summary>
    /// Result of the port address look-ups of the Addresso DLL; NONE means no address was found.
    /// </summary>
    public enum ConnectionType
    {
        NONE = 0
    }

    /// <summary>
    /// Windows versions told apart by VersionWindow.NameOS.
    /// </summary>
    public enum OS_SYSTEM
    {
        UN_KNOWN,
        WINDOWS_31,
        WINDOWS_CE,
        WINDOWS_95,
        WINDOWS_95_OSR2,
        WINDOWS_98,
        WINDOWS_98_SECOND_EDITION,
        WINDOWS_ME,
        WINDOWS_NT_351,
        WINDOWS_NT_40,
        WINDOWS_NT_40_SERVER,
        WINDOWS_2000,
        WINDOWS_XP,
        WINDOWS_SERVER_2003,
        WINDOWS_VISTA,
        WINDOWS_SERVER_2008,
        WINDOWS_7,
        WINDOWS_SERVER_2008_R2,
        WINDOWS_8,
        WINDOWS_SERVER_2012_R2
    }

    #endregion
}

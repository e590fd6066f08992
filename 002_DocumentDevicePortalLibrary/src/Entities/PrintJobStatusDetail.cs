namespace DocumentDevicePortalLibrary.Entities
{
    /// <summary>
    /// The numbers differ from PrintJobStatus, for example SUCCEEDED is 3 here and 1 there, so
    /// convert by name.
    /// </summary>
    public enum PrintJobStatusDetail
    {
        NONE = 0, // Unknown Status
        UNKOWN = 1,
        PROCESSING = 2, // Processing Now
        SUCCEEDED = 3, // Succeeded
        FORCEDEND = 4, // 強制終了

        ERROR = 5,
        WAITING = 6, // Waiting
        PENDING = 7, // Not Start Processing
        CANCELING = 8, // キャンセル中
    }
}

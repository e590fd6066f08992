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

        // Names the application uses; a name meaning an existing state has that state's value.
        UNKNOWN = UNKOWN,
        unknown = UNKOWN,
        Unknown = UNKOWN,
        executing = PROCESSING,
        Processing = PROCESSING,
        Printing = PROCESSING,
        success = SUCCEEDED,
        Completed = SUCCEEDED,
        Finish = SUCCEEDED,
        cancelled = FORCEDEND,
        Cancelled = FORCEDEND,
        alertstop = ERROR,
        Aborted = ERROR,
        Queued = WAITING,
        held = PENDING,
        Deleting = CANCELING,
        uploading = 9,
        stopping = 10,
        interrupted = 11,
        ProcessingAttentionNeeded = 12,
        Paused = 13,
        PausedAttentionNeeded = 14,
        Terminating = 15,
        Received = 16,
        PrintSuspending = 17,
    }
}

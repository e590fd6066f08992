namespace DocumentDevicePortalLibrary.Entities
{
    /// <summary>
    /// Coarse job status; PrintJobStatusDetail gives the finer states.
    /// </summary>
    public enum PrintJobStatus
    {
        NONE = 0, // Unknown Status
        SUCCEEDED = 1, // Succeeded
        ERROR = 2,
        PENDING = 3, // Not Start Processing
        PROCESSING = 4, // Processing Now

        // Names the application uses for the same states.
        STATUS_ERROR = ERROR,
        STATUS_QUEUED = PENDING,
        STATUS_INPROGRESS = PROCESSING,
        STATUS_PROCESSING = SUCCEEDED,
        Queueing = PENDING,
        Printing = PROCESSING,
        Processing = SUCCEEDED,
    }
}

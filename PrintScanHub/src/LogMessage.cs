namespace PrintScanHub
{
    /// <summary>
    /// Texts and formats of log lines. This part holds the common ones; each area keeps its own in
    /// LogMessage.&lt;Area&gt;.cs.
    /// </summary>
    public static partial class LogMessage
    {
        public const string PATH_DELETE_FOLDER_IMAGE = "Deleted the temporary scan data.";
    }
}

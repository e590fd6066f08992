namespace PrintScanHub.Controller.CloudAccess
{
    /// <summary>
    /// What the state of a download task allows: CanDownLoad when the document is ready, Nowait
    /// when polling should stop.
    /// </summary>
    public class AvailableDownLoad
    {
        public bool CanDownLoad { get; set; }

        public bool Nowait { get; set; }
    }
}

namespace DocumentDevicePortalLibrary.Entities
{
    /// <summary>
    /// A paper source of the scanner; Index is a ScanSettings.SCAN_SOURCES value.
    /// </summary>
    public class Source
    {
        public string SourceName { get; set; }

        public int Index { get; set; }

        public string SourceNameDisplay { get; set; }
    }
}

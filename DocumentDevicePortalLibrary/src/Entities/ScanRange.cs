namespace DocumentDevicePortalLibrary.Entities
{
    /// <summary>
    /// The smallest and largest document a scanner source takes, in the scanner's units.
    /// </summary>
    public class ScanRange
    {
        public double MaxHorizontal { get; set; }

        public double MinHorizontal { get; set; }

        public double MaxVertical { get; set; }

        public double MinVertical { get; set; }

        public ScanRange Clone()
        {
            return (ScanRange)this.MemberwiseClone();
        }
    }
}

namespace DocumentDevicePortalLibrary.Entities
{
    /// <summary>
    /// A scan resolution: its DPI and the name shown for it.
    /// </summary>
    public class Resolution
    {
        public string ResolutionName { get; set; }

        public int ResValue { get; set; }

        public Resolution Clone()
        {
            return new Resolution() { ResolutionName = this.ResolutionName, ResValue = this.ResValue };
        }
    }
}

namespace DocumentDevicePortalLibrary.Entities
{
    /// <summary>
    /// A colour mode of the scanner; Value is the intent flag sent to the scanner.
    /// </summary>
    public class ColorSettings
    {
        public int Index { get; set; }

        public int Value { get; set; }

        public string ColorName { get; set; }
    }
}

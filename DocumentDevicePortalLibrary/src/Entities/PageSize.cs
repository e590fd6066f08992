namespace DocumentDevicePortalLibrary.Entities
{
    /// <summary>
    /// A paper size: width and height in inches and, where known, in pixels.
    /// </summary>
    public class PageSize
    {
        public PageSize(double width, double height, string pageName, string pageNameDisplay, double widthPixel, double heightPixel)
        {
            this.Width = width;
            this.Height = height;
            this.PageName = pageName;
            this.WidthPixel = widthPixel;
            this.HeightPixel = heightPixel;
        }

        public string PageName { get; set; }

        /// <summary>
        /// Width in inches.
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// Height in inches.
        /// </summary>
        public double Height { get; set; }

        public double WidthPixel { get; set; }

        public double HeightPixel { get; set; }
    }
}

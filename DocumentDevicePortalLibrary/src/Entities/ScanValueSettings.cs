using System;

namespace DocumentDevicePortalLibrary.Entities
{
    /// <summary>
    /// Brightness or contrast of a scanner: the range the scanner reports and the range shown on
    /// the page. A shown value times Radio gives the value sent to the scanner.
    /// </summary>
    public class ScanValueSettings
    {
        /// <summary>
        /// The shown range goes at most this far from 0 on each side.
        /// </summary>
        private const double DISPLAY_LIMIT = 100;

        public double OriginalMin { get; set; }

        public double OriginalMax { get; set; }

        public double IncrementOriginal { get; set; }

        /// <summary>
        /// Scanner value per shown step.
        /// </summary>
        public double Radio { get; set; } = 1;

        public double DisplayMin { get; set; }

        public double DisplayMax { get; set; }

        public double DisplayIncrement { get; set; } = 1;

        /// <summary>
        /// Works out the shown range from the scanner's range: a range wider than DISPLAY_LIMIT
        /// on a side is scaled down to it.
        /// </summary>
        public void CalculatorDisplayValue()
        {
            double limit = Math.Max(Math.Abs(this.OriginalMin), Math.Abs(this.OriginalMax));
            this.Radio = (limit > DISPLAY_LIMIT) ? limit / DISPLAY_LIMIT : 1;
            this.DisplayMin = Math.Round(this.OriginalMin / this.Radio);
            this.DisplayMax = Math.Round(this.OriginalMax / this.Radio);
            this.DisplayIncrement = Math.Max(1, Math.Round(this.IncrementOriginal / this.Radio));
        }

        public ScanValueSettings Clone()
        {
            return (ScanValueSettings)this.MemberwiseClone();
        }
    }
}

using DocumentDevicePortalLibrary.Common;

namespace DocumentDevicePortalLibrary.Entities
{
    /// <summary>
    /// One line of a printer's detail status: a toner or a tray.
    /// </summary>
    public class DetailStatus
    {
        public string Name { get; set; }

        public string Status { get; set; }

        public string TonerColor { get; set; }

        public int TonerValue { get; set; }

        public string IndexSortToner { get; set; }

        public string TrayName { get; set; }

        public string imgAlert { get; set; }

        public Visibility VisibleToner { get; set; }

        public Visibility VisibleAlert { get; set; }

        public Visibility VisibleHyphen { get; set; }
    }
}

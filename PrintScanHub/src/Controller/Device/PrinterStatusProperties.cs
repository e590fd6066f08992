using System.Collections.Generic;

namespace PrintScanHub.Controller.Device
{
    /// <summary>
    /// The status report that USBAccessLib writes for a USB printer (JSON; the names are the
    /// report's own): its status text, its supplies and its paper trays.
    /// </summary>
    public class PrinterStatusProperties
    {
        public Body body { get; set; }

        public class Body
        {
            public List<Status> listStatus { get; set; } = new List<Status>();
            public List<Supply> listSupplies { get; set; } = new List<Supply>();
            public List<InputInfor> listInputInfor { get; set; } = new List<InputInfor>();
        }

        public class Status
        {
            public string status_string { get; set; }
        }

        public class Supply
        {
            public string color { get; set; }
            public string remaining { get; set; }
            public string supply_status { get; set; }
        }

        public class InputInfor
        {
            public string paper_source_name { get; set; }
            public string current_level { get; set; }
            public string paper_source_status_string { get; set; }
        }
    }
}

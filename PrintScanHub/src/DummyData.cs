using System.Collections.Generic;

namespace PrintScanHub
{
    /// <summary>
    /// The devices of dummy device mode, read from DummyDeviceData\PrintScanHubDummyDevice.xml
    /// (DummyMethod.CreateInstance).
    /// </summary>
    public class DummyData
    {
        private static readonly DummyData m_Instance = new DummyData();

        /// <summary>
        /// The devices that dummy mode shows now.
        /// </summary>
        public static DummyData Instance
        {
            get
            {
                return m_Instance;
            }
        }

        public List<DummyDevice> ListDummyDevice { get; set; } = new List<DummyDevice>();
    }

    /// <summary>
    /// One physical dummy device: its port, state and identification, with its printers and
    /// scanners.
    /// </summary>
    public class DummyDevice
    {
        public string Port { get; set; }
        public string Status { get; set; }
        public string DeviceConnected { get; set; }
        public List<string> DetailStatus { get; set; } = new List<string>();
        public string ProductionCode { get; set; }
        public string SerialNo { get; set; }
        public string FWVersion { get; set; }
        public List<DummyPrinter> ListPrinter { get; set; } = new List<DummyPrinter>();
        public List<DummyScanner> ListScanner { get; set; } = new List<DummyScanner>();
    }

    /// <summary>
    /// A printer (print queue) of a dummy device; PDLType is a DeviceType name.
    /// </summary>
    public class DummyPrinter
    {
        public string IconName { get; set; }
        public string DriverName { get; set; }
        public string Location { get; set; }
        public string PDLType { get; set; }
        public string IconUri { get; set; }
        public string JobMonitoring { get; set; }
    }

    /// <summary>
    /// A scanner of a dummy device; ConnectType is "NET" or "USB".
    /// </summary>
    public class DummyScanner
    {
        public string IconName { get; set; }
        public string DeviceID { get; set; }
        public string ConnectType { get; set; }
        public string ScanToPcType { get; set; }
    }
}

using System.Collections.Generic;

namespace PrintScanHub
{
    /// <summary>
    /// The print jobs of dummy device mode, per device port, read from
    /// DummyDeviceData\DummyJobList.xml (DummyMethod.CreateInstance).
    /// </summary>
    public class DummyJobList
    {
        private static readonly DummyJobList m_Instance = new DummyJobList();

        /// <summary>
        /// The jobs that dummy mode shows now.
        /// </summary>
        public static DummyJobList Instance
        {
            get
            {
                return m_Instance;
            }
        }

        public List<DummyPhysicalDevice> ListDummyJoblist { get; set; } = new List<DummyPhysicalDevice>();
    }

    /// <summary>
    /// The jobs of the dummy device at Port.
    /// </summary>
    public class DummyPhysicalDevice
    {
        public string Port { get; set; }
        public List<Job> JobList { get; set; } = new List<Job>();
    }

    /// <summary>
    /// One dummy job; JobKind and Status are JobKind and PrintJobStatusDetail names, JobTime is in
    /// ticks and the times are dates as text.
    /// </summary>
    public class Job
    {
        public string PrinterName { get; set; }
        public string JobKind { get; set; }
        public string AddressInfo { get; set; }
        public string PrintDocumentName { get; set; }
        public string Status { get; set; }
        public long JobTime { get; set; }
        public string JobTimeStart { get; set; }
        public string JobTimeEnd { get; set; }
        public string JCID { get; set; }
        public string EcoLevel { get; set; }
        public string SendSheets { get; set; }
        public string SendImpressions { get; set; }
    }
}

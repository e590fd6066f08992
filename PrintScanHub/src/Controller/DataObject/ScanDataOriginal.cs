using System.Collections.Generic;
using DocumentDevicePortalLibrary.Entities;
using PrintScanHub.Common;
using PrintScanHub.Properties;

namespace PrintScanHub.Controller.DataObject
{
    /// <summary>
    /// The scan data the program keeps while it runs: the scan page and settings of each device,
    /// the paper sizes and the folder the scanned pages go to.
    /// </summary>
    public class ScanDataOriginal
    {
        #region Variables

        private static ScanDataOriginal m_Instance;

        #endregion

        #region Properties

        public List<StoreScanData> ListStoreScanData { get; private set; }

        public StoreScanData CurrentStoreScanData { get; set; }

        /// <summary>
        /// Every paper size, in inches; the first entry keeps the page as scanned.
        /// </summary>
        public List<PageSize> DocumentSizeBase { get; private set; }

        /// <summary>
        /// The folder that holds a folder of scanned pages for each device.
        /// </summary>
        public string PathSaveImageWhenScan { get; private set; }

        #endregion

        #region Constructor

        private ScanDataOriginal()
        {
            ListStoreScanData = new List<StoreScanData>();
            PathSaveImageWhenScan = AppDataPath.GetBasePath("Scan");
            DocumentSizeBase = new List<PageSize>
            {
                new PageSize(0, 0, Constants.ORIGINAL, Resources.UID_SCAN_ORIGINAL, 0, 0),
                new PageSize(8.5, 11, Resources.UID_SCAN_LETTER, string.Empty, 0, 0),
                new PageSize(8.5, 14, Resources.UID_SCAN_LEGAL, string.Empty, 0, 0),
                new PageSize(11.69, 16.54, Resources.UID_SCAN_A3, string.Empty, 0, 0),
                new PageSize(8.27, 11.69, Resources.UID_SCAN_A4, string.Empty, 0, 0),
                new PageSize(5.83, 8.27, Resources.UID_SCAN_A5, string.Empty, 0, 0),
                new PageSize(4.13, 5.83, Resources.UID_SCAN_A6, string.Empty, 0, 0),
                new PageSize(9.84, 13.9, Resources.UID_SCAN_B4, string.Empty, 0, 0),
                new PageSize(7.17, 10.12, Resources.UID_SCAN_B5, string.Empty, 0, 0),
                new PageSize(5.04, 7.17, Resources.UID_SCAN_B6, string.Empty, 0, 0)
            };
        }

        #endregion

        #region Methods

        /// <summary>
        /// The one instance, made on first use.
        /// </summary>
        public static ScanDataOriginal CreateInstance()
        {
            if (m_Instance == null)
            {
                m_Instance = new ScanDataOriginal();
            }
            return m_Instance;
        }

        #endregion
    }
}

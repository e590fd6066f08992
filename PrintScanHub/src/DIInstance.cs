using PrintScanHub.Common;
using PrintScanHub.Controller.CloudAccess;
using PrintScanHub.Controller.Device;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Model.CloudService;

namespace PrintScanHub
{
    /// <summary>
    /// Dependency Injection Instance.
    /// All access should be done from DIInstance only so if any changes are required we can trigger it from this class only.
    /// </summary>
    class DIInstance
    {
        private static IScanManager _scanManager = null;
        private static IPrintManager _printManager = null;
        private static IScanIconSettings _scanIconSettings = null;

        /// <summary>
        /// Dependency Injection Instance.
        /// All access should be done from DIInstance only so if any changes are required we can trigger it from this class only.
        /// </summary>
        public static IScanManager ScanManager
        {
            get
            {
                if (_scanManager == null)
                {
                    // The test-mode check runs only on the first read; later changes to it do not
                    // switch an already created scanner manager.
                    if (DummyMethod.IsSupportDummyDevice())
                    {
                        _scanManager = new ScanCtrl_Dummy();
                    }
                    else
                    {
                        _scanManager = new ScannerCtrl();
                    }
                }

                return _scanManager;
            }
            // A null value is ignored, so once a manager exists it can be swapped for another but
            // never cleared back to lazy creation.
            set { if (value != null) { _scanManager = value; } }
        }

        /// <summary>
        /// Dependency Injection Instance.
        /// All access should be done from DIInstance only so if any changes are required we can trigger it from this class only.
        /// </summary>
        public static IPrintManager PrintManager
        {
            get
            {
                if (_printManager == null)
                {
                    // As with the scanner, simulated or real is decided once, on the first read,
                    // and kept for the rest of the run.
                    if (DummyMethod.IsSupportDummyDevice())
                    {
                        _printManager = new PrinterCtrl_Dummy();
                    }
                    else
                    {
                        _printManager = new PrinterCtrl();
                    }
                }

                return _printManager;
            }
            // Null is ignored here too, so a substitute printer manager stays in place until
            // another non-null one replaces it.
            set { if (value != null) { _printManager = value; } }
        }

        /// <summary>
        /// Dependency Injection Instance.
        /// All access should be done from DIInstance only so if any changes are required we can trigger it from this class only.
        /// </summary>
        public static IScanIconSettings ScanIconSettings
        {
            get
            {
                if (_scanIconSettings == null)
                {
                    _scanIconSettings = new ScanIconSettingUtils();
                }

                return _scanIconSettings;
            }
            set { if (value != null) { _scanIconSettings = value; } }
        }

        /// <summary>
        /// Don't replace this with instance creation because its shared, so keep as refrence
        /// </summary>
        public static CloudAccess CloudAccess { get; set; }
        /// <summary>
        /// Unlike the managers above, this and CloudAccess are never created here and read as null
        /// until something assigns them.
        /// </summary>
        public static CloudBridgeSwitcher CloudBridgeSwitcher { get; set; }
    }
}

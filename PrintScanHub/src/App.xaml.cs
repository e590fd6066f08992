using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Model.Device;
using DocumentDevicePortalLibrary.ViewModel;
using PrintScanHub.Common;
using PrintScanHub.Common.Log;
using PrintScanHub.Controller;
using PrintScanHub.Controller.AppSettings;
using PrintScanHub.Controller.CloudAccess;
using PrintScanHub.OEM;
using PrintScanHub.Properties;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using CloudAccess = DocumentDevicePortalLibrary.Model.CloudService.CloudAccess;

namespace PrintScanHub
{
    /// <summary>
    /// The program's start. It makes the parts that the windows, the timers and the tray icon
    /// read through the static members below, in the order in which they need one another.
    /// </summary>
    public partial class App : Application
    {
        #region Properties

        /// <summary>
        /// The package's optional functions (important notices). Made before anything reads
        /// DIInstance or DummyMethod.
        /// </summary>
        public static PrintScanHubFuncManager FuncManager { get; set; }

        /// <summary>
        /// The device list of the main page; it outlives the main window, which is made again
        /// from it when the tray icon opens it.
        /// </summary>
        public static MainPageViewModel MainPageViewModel { get; set; }

        /// <summary>
        /// The tray icon and the two monitors.
        /// </summary>
        public static AppNotifyMgr appNotifyMgr { get; set; }

        /// <summary>
        /// The name that the program runs under (its file name without ".exe").
        /// </summary>
        public static string ExeShortName = Process.GetCurrentProcess().ProcessName;

        /// <summary>
        /// The name that the program ships under; its AppData folder and its .config file carry it.
        /// </summary>
        public static string ExeLongName = Assembly.GetExecutingAssembly().GetName().Name;

        /// <summary>
        /// True when the program runs under another file name than its own: its .config file,
        /// and with it the log's trace listener, is then not found, so FileLogger adds the
        /// listener itself.
        /// </summary>
        public static bool isExeShortName = !ExeShortName.Equals(ExeLongName, StringComparison.OrdinalIgnoreCase);

        #endregion

        #region Start and exit

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // .NET reads the trace listener and switch of the .config file (the log file) only
            // once this is called.
            TraceConfiguration.Register();
            Logger.Instance = new FileLogger();

            appNotifyMgr = new AppNotifyMgr();
            try
            {
                // The first read loads user.config through PortableSettingsProviderEx, and with it
                // the lists that the provider fills.
                Logger.WriteInfo("IsMonitorPrintJob : {0}", Settings.Default.IsMonitorPrintJob);
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                appNotifyMgr.ShowConfigErrorMessage();
            }

            SwitchResources.SwitchResourceStyle();

            FuncManager = new PrintScanHubFuncManager();

            // LoginInfomation reads both in its constructor, so they must exist before the main
            // window.
            DIInstance.CloudBridgeSwitcher = new CloudBridgeSwitcher();
            DIInstance.CloudAccess = new CloudAccess(DIInstance.CloudBridgeSwitcher.CloudBridgeAccess);

            MainPageViewModel = new MainPageViewModel(new DeviceList(DIInstance.PrintManager, DIInstance.ScanManager,
                DIInstance.ScanIconSettings, FuncManager.importantNoticeMgr?.NoticeList));

            if (!NativeMethods.JMLIBIF_Initialize(NativeMethods.JMLibMonitor.JMLibMonitor_PSH))
            {
                Logger.WriteError("JMLIBIF_Initialize failed");
            }
            MakeAllJobInfoDictionary();

            // The tray icon's "open" raises EventCloseWindow when the main window was closed.
            WindowCommand.EventCloseWindow += WindowCommand_EventCloseWindow;
            new MainWindow(MainPageViewModel).Show();

            appNotifyMgr.SetAutoUpdatePrintJob(Settings.Default.IsMonitorPrintJob, true);
            appNotifyMgr.SetAutoUpdateImportanceNotice(Settings.Default.IsAutoMonitorUpdateInfo, true);
        }

        /// <summary>
        /// Makes the main window again, over the same device list.
        /// </summary>
        private void WindowCommand_EventCloseWindow(object sender, EventArgs e)
        {
            new MainWindow(MainPageViewModel).Show();
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            NativeMethods.JMLIBIF_Finalize();
        }

        #endregion
    }
}

/*
 * Drives periodic device status refreshes and short bursts of print-job tracking from one static
 * System.Timers.Timer that ticks every detectDeviceTimer seconds. The static constructor hooks
 * DeviceList.EventRegisSpooler so that the print queue monitors are torn down and rebuilt whenever
 * that event fires. Each monitor's job-status event turns on job detection and marks the reporting
 * device as processing. On each tick nCount advances: a full refresh runs when it reaches zero or
 * the user interval, and otherwise a targeted refresh runs while job detection is active. Job
 * detection ends after retryTimes ticks or once no device is still processing.
 */
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Model.Device;
using PrintScanHub.Properties;
using PrintScanHub.View;
using System;
using System.Collections.Generic;

namespace PrintScanHub.Controller.Device
{
    /// <summary>
    /// Matches PrinterQueMonitor_OnJobStatusChange, which is attached to each PrintQueueMonitor's
    /// OnJobStatusChange.
    /// </summary>
    public delegate void PrintJobStatusChanged(Object Sender, PrintJobChangeEventArgs e);

    /// <summary>
    /// Stores the job list reference as given and exposes it read-only through prinJob.
    /// </summary>
    public class PrintJobChangeEventArgs : EventArgs
    {
        private List<PrintJobSpooler> _printJob;
        public List<PrintJobSpooler> prinJob { get { return _printJob; } }

        public PrintJobChangeEventArgs(List<PrintJobSpooler> lisPrintJob)
        {
            _printJob = lisPrintJob;
        }
    }

    /// <summary>
    /// Plain property bag describing one spooler job.
    /// </summary>
    public class PrintJobSpooler
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Status { get; set; }
        public DateTime Submitted { get; set; }
        public string Port { get; set; }
        public string PrintName { get; set; }
        public int NumberOfJob { get; set; }
        public int NumberOfPage { get; set; }
        public int NumberOfPagePrinted { get; set; }
        public string Owner { get; set; }
        public int Size { get; set; }
    }

    public static class MonitoringTimer
    {
        private static System.Timers.Timer MyTimer;
        private static bool isDetectJob = false;
        /// <summary>
        /// Ticks since the last job event; reset to 0 whenever a new job event arrives or detection
        /// ends.
        /// </summary>
        private static int detectJobCount = 0;
        /// <summary>
        /// Tick length in seconds; the timer interval and the nCount steps are both derived from
        /// it.
        /// </summary>
        private static int detectDeviceTimer = 10; //second
        public static List<PrintQueueMonitor> ListprinterQueMonitor = new List<PrintQueueMonitor>();
        private static int retryTimes = 0;
        /// <summary>
        /// Seconds since the last full refresh; starting at -10 makes the first tick bring it to 0,
        /// which forces a full refresh.
        /// </summary>
        private static int nCount = -10;
        /// <summary>
        /// Full refresh interval in seconds, set in StartTimer.
        /// </summary>
        private static int userSettingsTime = 0;

        public static bool blDetectJob { get { return isDetectJob; } set { isDetectJob = value; } }

        static MonitoringTimer()
        {
            // Converts RetryTimes minutes into a tick count, e.g. 3 minutes gives 180/10 = 18
            // ticks.
            retryTimes = (Settings.Default.RetryTimes * 60) / detectDeviceTimer;
            DocumentDevicePortalLibrary.Model.Device.DeviceList.EventRegisSpooler += DeviceList_EventRegisSpooler;
        }

        public static void DeviceList_EventRegisSpooler(object sender, EventArgs e)
        {
            try
            {
                // Unregistering runs first so that rebuilding never leaves old monitors subscribed
                // alongside the new ones.
                UnregisEventSpooler();
                RegisEventSpooler();
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        public static void UnregisEventSpooler()
        {
            for (var i = 0; i < ListprinterQueMonitor.Count; i++)
            {
                // Each monitor is detached, stopped and disposed before the list is emptied, so a
                // dropped monitor no longer calls PrinterQueMonitor_OnJobStatusChange.
                ListprinterQueMonitor[i].OnJobStatusChange -= PrinterQueMonitor_OnJobStatusChange;
                ListprinterQueMonitor[i].Stop();
                ListprinterQueMonitor[i].Dispose();
                ListprinterQueMonitor[i] = null;
            }
            ListprinterQueMonitor.Clear();
        }

        public static void RegisEventSpooler()
        {
            // Returns without creating monitors if the view model chain is not built yet; no
            // monitors exist until RegisEventSpooler runs again.
            if (App.MainPageViewModel == null ||
                App.MainPageViewModel.DeviceListVM == null ||
                App.MainPageViewModel.DeviceListVM.DeviceList == null) return;

            foreach (PhysicalDevice dv in App.MainPageViewModel.DeviceListVM.DeviceList.Devices)
            {
                foreach (LogicalDevice logdv in dv.RelatedLogicalDevices)
                {
                    // Every logical device except scanners, fax transmission and application
                    // entries gets a queue monitor named after the logical device.
                    if (logdv.Devicetype != DeviceType.Scanner && logdv.Devicetype != DeviceType.FaxTransmission && logdv.Devicetype != DeviceType.Application)
                    {
                        PrintQueueMonitor queMonitor = new PrintQueueMonitor(logdv.Name);
                        queMonitor.OnJobStatusChange += PrinterQueMonitor_OnJobStatusChange;
                        ListprinterQueMonitor.Add(queMonitor);
                    }
                }
            }
        }

        private static void PrinterQueMonitor_OnJobStatusChange(Object Sender, PrintJobChangeEventArgs e)
        {
            // Job events are ignored unless the IsMonitorPrintJob setting is exactly "On".
            if (!Settings.Default.IsMonitorPrintJob.Equals("On")) return;

            blDetectJob = true;
            // Restarting the count extends detection, so retryTimes is measured from the latest
            // job event.
            detectJobCount = 0;

            // The sender's ToString() is the key used to mark the device as processing.
            App.MainPageViewModel.DeviceListVM.DeviceList.SetDevceOnPrintProcessing(Sender.ToString());
        }

        #region TIMER
        public static void StartTimer(bool isFirst = false)
        {
            // The timer and its Elapsed handler are created once and reused by later calls, so the
            // handler is attached only once.
            if (MyTimer == null)
            {
                MyTimer = new System.Timers.Timer();
                MyTimer.Elapsed += dispatcherTimer_Tick;
            }

            // Reread on every start, so a changed MonitoringIntervalTime takes effect on the next
            // StartTimer; e.g. 5 minutes gives 300 seconds, a full refresh every 30 ticks.
            userSettingsTime = Convert.ToInt32(Settings.Default.MonitoringIntervalTime) * 60;
            MyTimer.Interval = detectDeviceTimer * 1000;
            if (isFirst)
            {
                // isFirst runs one tick synchronously on the caller's thread before the timer
                // starts; while nCount is still -10, that tick performs the full refresh.
                dispatcherTimer_Tick(null, null);
            }
            if (!MyTimer.Enabled)
            {
                MyTimer.Start();
            }
        }

        public static void StopTimer()
        {
            if (MyTimer != null)
            {
                MyTimer.Stop();

                //Status
                detectJobCount = 0;
                blDetectJob = false;
                // Back to -10, so the first tick after a restart performs a full refresh.
                nCount = -10;
            }
        }

        private static bool IsFinishMonitoring()
        {
            // While the device list is updating, monitoring is not finished; otherwise it is
            // finished only when no device has bPrintProcessing set.
            if (!App.MainPageViewModel.DeviceListVM.DeviceList.IsUpdatingDeviceList)
            {
                foreach (PhysicalDevice dv in App.MainPageViewModel.DeviceListVM.DeviceList.Devices)
                {
                    if (dv.bPrintProcessing)
                        return false;
                }

                return true;
            }

            return false;
        }

        private static void ResetMonitorPrintProcessing()
        {
            foreach (PhysicalDevice dv in App.MainPageViewModel.DeviceListVM.DeviceList.Devices)
            {
                dv.bPrintProcessing = false;
            }
        }

        public static void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            try
            {

                Logger.WriteInfo("Timer 10s running");

                // Each tick adds one tick length rather than measuring real time, so an extra call
                // to this method also advances the count.
                nCount = nCount + detectDeviceTimer;

                //MonitorPrintJob
                if (blDetectJob)
                {
                    detectJobCount++;
                    Logger.WriteInfo("detectJobCount: {0}", detectJobCount);
                    // Either limit ends detection: more than retryTimes ticks since the last job
                    // event (19 ticks with retryTimes 18), or every device has finished.
                    if (detectJobCount > retryTimes || IsFinishMonitoring())
                    {
                        Logger.WriteInfo("Set monitoring to false");
                        //Finish monitoring
                        ResetMonitorPrintProcessing();
                        detectJobCount = 0;
                        blDetectJob = false;
                    }
                }

                //TimerServer
                if (nCount >= userSettingsTime || nCount == 0)
                {
                    Logger.WriteInfo("Timer interval update for all device");
                    nCount = 0;
                    UpdateAllDevice();
                }
                else if (blDetectJob && detectJobCount != 0)
                {
                    Logger.WriteInfo("Timer 10s update for target device");
                    UpdateTargetDevice();
                }
                else
                {
                    Logger.WriteInfo("Timer 10s do nothing");
                }
            }
            catch (Exception w)
            {
                Logger.WriteError(w);
            }
        }

        private async static void UpdateTargetDevice()
        {
            if (DummyMethod.IsSupportDummyDevice())
            {
                DummyMethod.CreateInstance();
            }
            // Differs from UpdateAllDevice in passing true as the second argument and in not
            // refreshing DeviceStatusWindow.
            await App.MainPageViewModel.DeviceListVM.DeviceList.UpdateAllDeviceStatus(false, true);

            if (ManagementWindow.IsShowWindow)
            {
                UpdateManagementWindow(true);
            }
        }

        private async static void UpdateAllDevice()
        {
            // The method has its own try/catch because, as an async void method, its exceptions
            // after an await would not reach the tick's catch.
            try
            {
                if (DummyMethod.IsSupportDummyDevice())
                {
                    DummyMethod.CreateInstance();
                }
                await App.MainPageViewModel.DeviceListVM.DeviceList.UpdateAllDeviceStatus(false, false);

                if (ManagementWindow.IsShowWindow)
                {
                    UpdateManagementWindow(false);
                }

                // The device status window is refreshed only on full updates, after the management
                // window.
                if (View.UserControls.DeviceStatusWindow.ShowDeviceStatus)
                {
                    await View.UserControls.DeviceStatusWindow.deviceStatusViewModel.Update();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        private async static void UpdateManagementWindow(bool bPrintProcessingUpdate)
        {
            if (App.MainPageViewModel.DeviceListVM.CurrentDevice != null)
            {
                App.MainPageViewModel.DeviceListVM.CurrentDevice.PrintJobStatusChecked(true);
                App.MainPageViewModel.DeviceListVM.CurrentDevice.SetNotify();
                // On a targeted update, the job status and notification are refreshed first, and
                // the background update is skipped when the current device is not processing.
                if (bPrintProcessingUpdate && !App.MainPageViewModel.DeviceListVM.CurrentDevice.bPrintProcessing)
                    return;

                await ManagementWindow.ViewModel.UpdateInBackground(App.MainPageViewModel.DeviceListVM.CurrentDevice,true,true);
            }
        }

        public static void Dispose()
        {
            // Only stops the timer; unlike StopTimer, it leaves detectJobCount, blDetectJob and
            // nCount as they are.
            if (MyTimer != null)
            {
                MyTimer.Stop();
            }
        }
        #endregion
    }
}

/*
 * Runs the periodic important-notice refresh on a single static System.Timers.Timer. The static
 * constructor reads both intervals in minutes from the app config and randomizes the first delay.
 * Each tick then switches to the long interval and refreshes notices on a background task when any
 * devices are listed.
 */
using System;
using DocumentDevicePortalLibrary.Common;
using PrintScanHub.Common;
using System.Timers;
using System.Windows.Threading;

namespace PrintScanHub.Controller.ImportantNotice
{
    public class ImportantNoticeTimer
    {
        static Timer MyTimer;
        static int ImportantMonitoringIntervalTime = 1440;
        static int ImportantMonitoringInitialPeriod = 60;
        static Random rand = new Random();

        static ImportantNoticeTimer()
        {
            // get our app settings 
            AppConfigAccess appConfig = new AppConfigAccess();
            var ImportantMonitoringIntervalTime = appConfig.GetAppConfigWithType<Int32>(Constants.MONITORING_INTERVAL_TIME);
            var ImportantMonitoringInitialPeriod = appConfig.GetAppConfigWithType<Int32>(Constants.MONITORING_INITIAL_PERIOD);

            // set values
            ImportantNoticeTimer.ImportantMonitoringIntervalTime = ImportantMonitoringIntervalTime;
            ImportantNoticeTimer.ImportantMonitoringInitialPeriod = ImportantMonitoringInitialPeriod;

            // set random timing to avoid overload to server 
            if (ImportantMonitoringInitialPeriod > 0)
            {
                // Spreads the first check across the initial period. Random.Next excludes its
                // upper bound, so a configured 60 gives 1 to 59 minutes; a value of 0 or less is
                // kept unchanged.
                ImportantNoticeTimer.ImportantMonitoringInitialPeriod = rand.Next(1, ImportantMonitoringInitialPeriod);
            }
        }

        /// <summary>
        /// Creates the timer and hooks Elapsed only once, so repeated starts never add a second
        /// handler. With isFirst, the refresh runs immediately and sets the long interval.
        /// Otherwise the first fire waits for the randomized period, for example 30 minutes, which
        /// is 1,800,000 ms.
        /// </summary>
        public static void StartTimer(bool isFirst = false)
        {
            Logger.WriteInfo("ImportantNoticeTimer running.");
            if (null == MyTimer)
            {
                MyTimer = new Timer();
                MyTimer.Elapsed += new ElapsedEventHandler(DispatcherTimer_Tick);
            }

            if (isFirst)
            {
                DispatcherTimer_Tick(null, null);
            }
            else
            {
                MyTimer.Interval = TimeSpan.FromMinutes(ImportantMonitoringInitialPeriod).TotalMilliseconds;
            }

            if (!MyTimer.Enabled)
                MyTimer.Start();
        }

        public static void StopTimer()
        {
            if (MyTimer != null)
            {
                MyTimer.Stop();
                Logger.WriteInfo("ImportantNoticeTimer stoped.");
            }
        }

        /// <summary>
        /// Every tick, including the direct first call with null arguments, resets the interval to
        /// the long period (1440 minutes is 86,400,000 ms). It then starts the refresh without
        /// waiting for it.
        /// </summary>
        public static void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                MyTimer.Interval = TimeSpan.FromMinutes(ImportantMonitoringIntervalTime).TotalMilliseconds;
                Logger.WriteInfo("Timer interval update for important notice.");

                // Update Popup
                // at interval time, refresh will be done
                UpdateImportantNotice();
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// Because nothing awaits this async void method, failures are caught and logged inside it.
        /// An empty device list skips the update.
        /// </summary>
        private static async void UpdateImportantNotice()
        {
            await System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    // check device available.
                    if (0 < App.MainPageViewModel.DeviceListVM.DeviceList.Devices.Count)
                    {
                        await App.FuncManager.importantNoticeMgr.Update(false, App.MainPageViewModel.DeviceListVM.DeviceList);
                    }
                }
                catch (Exception e)
                {
                    Logger.WriteError(e);
                }
            });

        }

        /// <summary>
        /// Only stops the timer and keeps the instance, so a later StartTimer reuses it with its
        /// existing handler.
        /// </summary>
        public static void Dispose()
        {
            if (MyTimer != null)
            {
                MyTimer.Stop();
                Logger.WriteInfo("ImportantNoticeTimer disposed.");
            }
        }

        }
    }

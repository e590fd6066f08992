using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Linq;
using System.Threading.Tasks;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.Device;
using Xunit;

namespace PrintScanHub.Tests
{
    /// <summary>
    /// The device model of 002 on its own: ports, the device order, the grouping into physical
    /// devices and the notification state, over managers and a connection written here.
    /// </summary>
    [Collection("002 static events")]
    public class DeviceModelTests
    {
        #region Fakes

        internal class FakeConnection : IConnection
        {
            public Dictionary<string, List<PrintJob>> Jobs = new Dictionary<string, List<PrintJob>>();

            public bool GetPrinterStatus(ref PrinterSetting printer, LogicalDevice dev, bool detail)
            {
                return printer.UpdateStatus(string.Empty, () => "Ready");
            }

            public bool CheckSupportPrinter(string NameOS) { return true; }

            public bool GetListStatus(ref PrinterSetting printer, LogicalDevice dev)
            {
                printer.ListStatus = "Ready";
                return true;
            }

            public DEVICECONNECTIONRESULT GetDeviceIdentification(LogicalDevice dev, ref IdentificationInfo info)
            {
                info.UpdateStatus("P1", "S1", "1.0");
                return DEVICECONNECTIONRESULT.OK;
            }

            public bool UpdateJobList(PortInfo Port, List<LogicalDevice> logicalDevices, List<PrintJob> TargetJobList, List<PrintJob> StatusChangedJobList)
            {
                // The target list is replaced on each call. A port whose key was removed gets no
                // jobs.
                TargetJobList.Clear();
                List<PrintJob> jobs;
                if (Jobs.TryGetValue(Port.ToString(), out jobs))
                {
                    TargetJobList.AddRange(jobs);
                }
                return true;
            }

            public string GetLocalize(string Uid) { return Uid; }

            public IIdentification IIdentification { get { return null; } }
        }

        internal class FakePrintManager : IPrintManager
        {
            public List<LogicalDevice> Devices = new List<LogicalDevice>();
            public IConnection Connection_Net { get; set; }
            public IConnection Connection_Usb { get; set; }
            /// <summary>
            /// ToList gives the model a new list on each call, so what the model does to it never
            /// changes Devices.
            /// </summary>
            public List<LogicalDevice> EnumDevices() { return Devices.ToList(); }
            public object GetIcon(List<LogicalDevice> dev, DeviceFunction func) { return null; }
            public string GetDeviceFunction(DeviceFunction enumDev) { return enumDev.ToString(); }
            public List<string> GetListPrinter() { return Devices.Select(n => n.Name).ToList(); }
            public bool CheckSupportPrinter(string NameOS) { return true; }
            public string GetLocation(LogicalDevice dev) { return string.Empty; }
        }

        internal class FakeScanManager : IScanManager
        {
            public List<LogicalDevice> Devices = new List<LogicalDevice>();
            public List<LogicalDevice> EnumDevices(bool checkRm = false) { return Devices.ToList(); }
            public Task<bool> CheckRemoveDriver(string deviceID) { return Task.FromResult(false); }
            public List<string> GetListScanner() { return Devices.Select(n => n.Name).ToList(); }
        }

        internal static LogicalDevice Printer(string name, PortInfo port)
        {
            return new LogicalDevice(DeviceType.PCL, name, null, port) { IsJobMonitor = true };
        }

        internal static PortInfo Ip(string address)
        {
            return new PortInfo(PortType.TCP, address, string.Empty, string.Empty, string.Empty);
        }

        #endregion

        [Fact]
        public void DevicesOnOnePortAreGroupedByEqualsPort() => UiThread.Run(async () =>
        {
            Assert.True(Ip("10.0.0.1").EqualsPort(Ip("10.0.0.1")));
            Assert.False(Ip("10.0.0.1").EqualsPort(Ip("10.0.0.2")));
            // The same text on another kind of port is another port.
            Assert.False(Ip("USB001").EqualsPort(new PortInfo(PortType.USB, string.Empty, string.Empty, "USB001")));
            // Devices without a port never match each other, even with equal names.
            Assert.False(Printer("A", null).EqualsPortInfo(Printer("A", null)));

            var printManager = new FakePrintManager();
            printManager.Devices.Add(Printer("MFP Print", Ip("10.0.0.1")));
            printManager.Devices.Add(Printer("Other", Ip("10.0.0.2")));
            var scanManager = new FakeScanManager();
            // The scanner shares the port of "MFP Print", so the two join into one physical
            // device. "wia-1" is the id checked on TargetScanner.
            scanManager.Devices.Add(new LogicalDevice(DeviceType.None, "Hall Scan", null, Ip("10.0.0.1"), "wia-1", "2"));
            var list = new DeviceList(printManager, scanManager, null);

            await list.Update();

            // Three logical devices make two physical ones: the MFP and "Other".
            Assert.Equal(2, list.Devices.Count);
            PhysicalDevice mfp = list.Devices.Single(n => n.RelatedLogicalDevices.Count == 2);
            Assert.Equal("MFP Print", mfp.DisplayName);
            // The scanner's name sorts first, but the device puts its printer at [0], where the status
            // pieces read it.
            Assert.Equal("MFP Print", mfp.RelatedLogicalDevices[0].Name);
            Assert.Equal(DeviceFunction.MFP, mfp.DeviceFunction);
            Assert.Equal("wia-1", mfp.TargetScanner.DeviceId);
            // The physical device is identified by its port address.
            Assert.Equal("10.0.0.1", mfp.PhysicalDeviceID);
        });

        [Fact]
        public void DevicesSortByPortThenName()
        {
            // Given in reverse of the expected order, so the assert below cannot pass on the input
            // order.
            var input = new List<LogicalDevice>
            {
                Printer("A other", new PortInfo(PortType.OTHER, string.Empty, string.Empty, string.Empty, "LPT1:")),
                Printer("A v6", new PortInfo(PortType.IPV6, string.Empty, "fe80::1", string.Empty, string.Empty)),
                Printer("B v4", Ip("10.0.0.2")),
                Printer("A v4", Ip("10.0.0.1")),
            };

            var sorted = DeviceList.SortDeviceByPriority(input);

            // IPv4 before IPv6 before other ports. Within one kind, by name ("A v4" before "B
            // v4").
            Assert.Equal(new[] { "A v4", "B v4", "A v6", "A other" }, sorted.Select(n => n.Name));

            // A device without a port leaves the whole list in its order.
            input.Add(Printer("No port", null));
            Assert.Equal(input.Select(n => n.Name), DeviceList.SortDeviceByPriority(input).Select(n => n.Name));
        }

        [Fact]
        public void NotificationStateFollowsJobsAndAlerts() => UiThread.Run(async () =>
        {
            var connection = new FakeConnection();
            var printManager = new FakePrintManager { Connection_Net = connection };
            printManager.Devices.Add(Printer("One", Ip("10.0.0.1")));
            printManager.Devices.Add(Printer("Two", Ip("10.0.0.2")));
            var list = new DeviceList(printManager, new FakeScanManager(), null);
            await list.Update();

            // The handler keeps every event, so seen.Last() is the state after the latest update.
            using (var tray = new AppNotifyInfo())
            {
                var seen = new List<EventAppNoticeArgs>();
                tray.EventNotifyView += (s, e) => seen.Add(e);

                // Nothing printing: nothing to show.
                await list.UpdateAllDeviceStatus(true, false);
                Assert.Equal(Notify_PrintJobStatus.NonProcessing, seen.Last().DeviceArgs.Status_PrintJob.notifyPrintJobStatus);
                Assert.Equal(NotifyStatus.NONE, tray.NotifyStatus);
                Assert.Equal("Ready", list.Devices[0].GetDeviceInfoStatus());

                // A job being printed: in use, no alert.
                connection.Jobs["10.0.0.1"] = new List<PrintJob> { new PrintJob { JobClientID = "1", StatusDetail = PrintJobStatusDetail.executing } };
                await list.UpdateAllDeviceStatus(true, false);
                Assert.Equal(Notify_PrintJobStatus.Processing, seen.Last().DeviceArgs.Status_PrintJob.notifyPrintJobStatus);
                Assert.Equal(NotifyStatus.IN_USED, tray.NotifyStatus);
                Assert.False(tray.BUserNeedCheck);

                // A held job on the other device: it needs the user.
                connection.Jobs["10.0.0.2"] = new List<PrintJob> { new PrintJob { JobClientID = "2", StatusDetail = PrintJobStatusDetail.held } };
                await list.UpdateAllDeviceStatus(true, false);
                Assert.Equal(Notify_PrintJobStatus.Processing_NeedNotify, seen.Last().DeviceArgs.Status_PrintJob.notifyPrintJobStatus);
                Assert.True(tray.BUserNeedCheck);

                // Only a failed job left: an alert without use, until the user has seen it.
                connection.Jobs.Clear();
                connection.Jobs["10.0.0.2"] = new List<PrintJob> { new PrintJob { JobClientID = "3", StatusDetail = PrintJobStatusDetail.alertstop } };
                await list.UpdateAllDeviceStatus(true, false);
                Assert.Equal(Notify_PrintJobStatus.NonProcessing_NeedNotify, seen.Last().DeviceArgs.Status_PrintJob.notifyPrintJobStatus);
                Assert.Equal(NotifyStatus.NONE, tray.NotifyStatus);
                Assert.True(tray.BUserNeedCheck);
                PhysicalDevice two = list.Devices.Single(n => n.DisplayName == "Two");
                Assert.Equal(DeviceNotifyInfo.DEVICE_NOTIFYSTATUS.PRINTJOB, two.NotifyInfo.NotifyStatus);

                // Marks the job seen, then reevaluates the device and the list. After that the
                // alert is gone on every level.
                two.PrintJobStatusChecked(true);
                two.SetNotify();
                list.UpdateNotifyStatus();
                Assert.Equal(Notify_PrintJobStatus.NonProcessing, seen.Last().DeviceArgs.Status_PrintJob.notifyPrintJobStatus);
                Assert.False(tray.BUserNeedCheck);
                Assert.Equal(DeviceNotifyInfo.DEVICE_NOTIFYSTATUS.NONE, two.NotifyInfo.NotifyStatus);
            }
        });
    }

    /// <summary>
    /// Runs an async test body on one thread with its own synchronization context, as the
    /// program runs DeviceList.Update on its UI thread (the list's write lock must be left on
    /// the thread that took it).
    /// </summary>
    internal static class UiThread
    {
        /// <summary>
        /// Awaits in the body resume through the queue on this one thread, in the order they were
        /// posted. The caller blocks until the body ends.
        /// </summary>
        public static void Run(Func<Task> body)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                var context = new QueueContext();
                SynchronizationContext.SetSynchronizationContext(context);
                Task task = body();
                // Runs on the default scheduler, not the queue, so completion can end the loop
                // below. Queued there, it would never run once the loop waits.
                task.ContinueWith(_ => context.Queue.CompleteAdding(), TaskScheduler.Default);
                foreach (var work in context.Queue.GetConsumingEnumerable())
                {
                    work.Item1(work.Item2);
                }
                // The task has finished by now. GetResult rethrows its exception so it can be
                // passed to the calling thread.
                try { task.GetAwaiter().GetResult(); } catch (Exception ex) { error = ex; }
            });
            thread.Start();
            thread.Join();
            if (error != null)
            {
                // Rethrows with the original stack trace on the test thread.
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        /// <summary>
        /// Only Post is queued. Send keeps the base behaviour of running inline.
        /// </summary>
        private class QueueContext : SynchronizationContext
        {
            public readonly BlockingCollection<Tuple<SendOrPostCallback, object>> Queue = new BlockingCollection<Tuple<SendOrPostCallback, object>>();

            public override void Post(SendOrPostCallback d, object state)
            {
                Queue.Add(Tuple.Create(d, state));
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.Device;
using DocumentDevicePortalLibrary.Model.ImportantNotice;
using PrintScanHub.Controller;
using PrintScanHub.Controller.ImportantNotice;
using PrintScanHub.Properties;
using ServiceHost;
using Xunit;

namespace PrintScanHub.Tests
{
    /// <summary>
    /// Important notices as the program joins them: PrintScanHubFuncManager's manager and list,
    /// ImportantNoticeProvider against the stand-in server, ImportantNoticeLoalData in user.config.
    /// </summary>
    [Collection("User settings")]
    public class NoticeTests : IDisposable
    {
        /// <summary>
        /// "products" is the production code, and appendix01.attr1 from/to is the serial range.
        /// P100 / S0150 lies in S0100..S0199, so N1 holds. P200 / S0900 is outside the same range,
        /// so N2 drops. N3 has no range and holds.
        /// </summary>
        private const string NOTICES = "{\"messages\":[" +
            "{\"products\":[\"P100\"],\"id\":\"N1\",\"updateDatetime\":\"2024-05-01T10:00:00Z\",\"importance\":\"A\",\"relatedUrl\":\"https://notice.example/N1\",\"appendix01\":{\"attr1\":{\"from\":\"S0100\",\"to\":\"S0199\"}}}," +
            "{\"products\":[\"P200\"],\"id\":\"N2\",\"updateDatetime\":\"2024-05-01T10:00:00Z\",\"importance\":\"B\",\"relatedUrl\":\"https://notice.example/N2\",\"appendix01\":{\"attr1\":{\"from\":\"S0100\",\"to\":\"S0199\"}}}," +
            "{\"products\":[\"P200\"],\"id\":\"N3\",\"updateDatetime\":\"2024-05-02T10:00:00Z\",\"importance\":\"C\",\"relatedUrl\":\"https://notice.example/N3\"}]}";

        /// <summary>
        /// Each test instance serves its own temporary folder, so tests never read one another's
        /// notices.json.
        /// </summary>
        private readonly string m_Folder = Directory.CreateTempSubdirectory("notices").FullName;
        private readonly HttpServiceHost m_Host;

        public NoticeTests()
        {
            m_Host = new HttpServiceHost(m_Folder);
        }

        public void Dispose()
        {
            // The host is stopped before its folder is deleted with everything in it.
            m_Host.Dispose();
            Directory.Delete(m_Folder, true);
        }

        #region Devices

        /// <summary>
        /// Two network printers: 127.0.0.1 reads P100 / S0150, 127.0.0.2 reads P200 / S0900.
        /// OnIdentify runs while the identification is read.
        /// </summary>
        private class Printers : IPrintManager, IScanManager, IConnection
        {
            public Action OnIdentify;

            /// <summary>
            /// The getter always returns this fake and the setter ignores assignments, so the
            /// device list reads identification here.
            /// </summary>
            public IConnection Connection_Net { get { return this; } set { } }
            public IConnection Connection_Usb { get; set; }
            public IIdentification IIdentification { get { return null; } }

            public List<LogicalDevice> EnumDevices()
            {
                return new List<LogicalDevice>
                {
                    new LogicalDevice(DeviceType.PCL, "One", null, new PortInfo(PortType.IPv4, "127.0.0.1", string.Empty, string.Empty)),
                    new LogicalDevice(DeviceType.PCL, "Two", null, new PortInfo(PortType.IPv4, "127.0.0.2", string.Empty, string.Empty)),
                };
            }

            public List<LogicalDevice> EnumDevices(bool checkRm) { return new List<LogicalDevice>(); }
            public DEVICECONNECTIONRESULT GetDeviceIdentification(LogicalDevice dev, ref IdentificationInfo info)
            {
                // Runs before the identification is filled in, so a cancel from here lands while a
                // device is being read.
                OnIdentify?.Invoke();
                bool one = dev.Name == "One";
                info.UpdateStatus(one ? "P100" : "P200", one ? "S0150" : "S0900", "1.0");
                return DEVICECONNECTIONRESULT.OK;
            }

            public object GetIcon(List<LogicalDevice> dev, DeviceFunction func) { return null; }
            public string GetDeviceFunction(DeviceFunction enumDev) { return string.Empty; }
            public List<string> GetListPrinter() { return new List<string>(); }
            public List<string> GetListScanner() { return new List<string>(); }
            public bool CheckSupportPrinter(string NameOS) { return true; }
            public string GetLocation(LogicalDevice dev) { return string.Empty; }
            public Task<bool> CheckRemoveDriver(string deviceID) { return Task.FromResult(true); }
            public bool GetPrinterStatus(ref PrinterSetting printer, LogicalDevice dev, bool detail) { return false; }
            public bool GetListStatus(ref PrinterSetting printer, LogicalDevice dev) { return false; }
            public bool UpdateJobList(PortInfo Port, List<LogicalDevice> logicalDevices, List<PrintJob> TargetJobList, List<PrintJob> StatusChangedJobList) { return false; }
            public string GetLocalize(string Uid) { return Uid; }
        }

        #endregion

        /// <summary>
        /// The program's notice manager, with automatic checks off (so the stored notices are
        /// thrown away at start) and its provider pointed at the stand-in server.
        /// </summary>
        private ImportantNoticeMgr Start(string notices)
        {
            // The server answers from this file; Start("{") makes it unparsable, so the server
            // fails.
            File.WriteAllText(Path.Combine(m_Folder, "notices.json"), notices);
            // Set before the function manager is built, which reads it at start.
            Settings.Default.IsAutoMonitorUpdateInfo = "False";
            PrintScanHubFuncManager funcManager = new PrintScanHubFuncManager();
            // Repoints the program's own provider at the host after construction; the remaining
            // arguments are passed through as given.
            funcManager.importantNoticeProvider.UpdateInfoProvider(m_Host.BaseUrl + "/notices",
                "<FIRMWARE_PLATFORM_KEY>", "<APP_ID>", "<APP_VERSION_ID>", string.Empty, "NONE", "en");
            return funcManager.importantNoticeMgr;
        }

        private static async Task<DeviceList> Devices(Printers printers, ImportantNoticeMgr manager)
        {
            // The list shares the manager's NoticeList instance, so what the manager merges is
            // what the devices show.
            DeviceList list = new DeviceList(printers, printers, null, manager.NoticeList);
            await list.Update();
            return list;
        }

        [Fact]
        public void TwoDevicesAndThreeNoticesKeepTheTwoWhoseSerialRangeHoldsTheDevice() => UiThread.Run(async () =>
        {
            ImportantNoticeMgr manager = Start(NOTICES);
            DeviceList list = await Devices(new Printers(), manager);

            await manager.Update(false, list);

            // N2's range S0100..S0199 does not hold S0900; N3 has no range.
            Assert.Equal(new[] { "https://notice.example/N1" }, list.Devices.Single(d => d.GetProductionCode() == "P100").GetImportantNoticeURL());
            Assert.Equal(new[] { "https://notice.example/N3" }, list.Devices.Single(d => d.GetProductionCode() == "P200").GetImportantNoticeURL());
            ImportantNotice n1 = manager.NoticeList.GetImportantNoticeInfo("P100").Single().Notice;
            Assert.Equal(ImportantNotice.IMPORTANCE.A, n1.NoticeImportance);
            Assert.Equal(new DateTime(2024, 5, 1, 10, 0, 0, DateTimeKind.Utc), n1.UpdateDateTime);
            // m_ListImportantNoticeData is static; it holds one entry per production code that the
            // check covered.
            Assert.Equal(new[] { "P100", "P200" }, ImportantNoticeLoalData.m_ListImportantNoticeData.Select(x => x.ProductionCode).OrderBy(x => x));
        });

        [Fact]
        public void ReadStateIsSavedInUserConfigAndReadBack() => UiThread.Run(async () =>
        {
            ImportantNoticeMgr manager = Start(NOTICES);
            DeviceList list = await Devices(new Printers(), manager);
            await manager.Update(false, list);

            // Opening the notice page of the first device marks N1 read and saves.
            list.Devices.Single(d => d.GetProductionCode() == "P100").ReadImportantNotice();

            // A new settings instance reads user.config again; an automatic check keeps the state.
            Assert.Equal("False", new Settings().IsAutoMonitorUpdateInfo);
            // A fresh list over a new provider and local data sees only what was saved.
            ImportantNoticeList reloaded = new ImportantNoticeList(new ImportantNoticeProvider(), new ImportantNoticeLoalData(), true);
            Assert.True(reloaded.GetImportantNoticeInfo("P100").Single().bRead);
            Assert.False(reloaded.GetImportantNoticeInfo("P200").Single().bRead);

            ImportantNoticeMgr again = new ImportantNoticeMgr(reloaded);
            await again.Update(false, await Devices(new Printers(), again));
            Assert.True(reloaded.GetImportantNoticeInfo("P100").Single().bRead);
        });

        [Fact]
        public void ManualCheckAgainstAFailingServerReportsTheError() => UiThread.Run(async () =>
        {
            // notices.json cannot be read: the server answers 500.
            ImportantNoticeMgr manager = Start("{");
            DeviceList list = await Devices(new Printers(), manager);

            // Only a manual check throws; the message begins with the HTTP status code.
            HttpRequestException error = await Assert.ThrowsAsync<HttpRequestException>(() => manager.Update(true, list));
            Assert.StartsWith("500", error.Message);

            // The automatic check only logs it.
            await manager.Update(false, list);
            // The automatic check leaves no notices for P100.
            Assert.Null(manager.NoticeList.GetImportantNoticeInfo("P100"));
        });

        [Fact]
        public void CancelledCheckStops() => UiThread.Run(async () =>
        {
            ImportantNoticeMgr manager = Start(NOTICES);
            Printers printers = new Printers();
            DeviceList list = await Devices(printers, manager);

            // The progress dialog's cancel button, pressed while the devices are read.
            printers.OnIdentify = () =>
            {
                // Cancel is called only while the manual update reports that it can be cancelled.
                if (manager.CanCancelManulUpdate)
                {
                    manager.Cancel();
                }
            };
            await manager.Update(true, list);

            Assert.Null(manager.NoticeList.GetImportantNoticeInfo("P100"));
            // A cancelled check stores nothing.
            Assert.Empty(ImportantNoticeLoalData.m_ListImportantNoticeData);
        });
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.Device;
using DocumentDevicePortalLibrary.Model.ImportantNotice;
using Xunit;

namespace PrintScanHub.Tests
{
    /// <summary>
    /// Important notices in 002: the manager's update over a device list, the serial-number
    /// filter, and the merge that keeps what the user has read.
    /// </summary>
    [Collection("002 static events")]
    public class NoticeModelTests
    {
        #region Fakes

        /// <summary>
        /// Get gives every requested production code its own list from a fresh Notices() call, so
        /// each check builds new notice objects. Any read state that survives a check has been
        /// carried over into them, not kept on the same object.
        /// </summary>
        private class FakeProvider : IImportantNoticeProvider
        {
            /// <summary>
            /// A function rather than a list, so a notice changed between checks (serialUpdated)
            /// reaches the next Get.
            /// </summary>
            public Func<List<ImportantNoticeInfo>> Notices;

            public void UpdateInfoProvider(string ServerURL, string xApiKey, string xFxClientKey, string ServiceID, string Version, string Region, string Language)
            {
            }

            public bool Get(List<string> ProductionCodeList, Dictionary<string, List<ImportantNoticeInfo>> NoticeDictionary, CancellationToken CancellationToken)
            {
                foreach (string code in ProductionCodeList)
                {
                    NoticeDictionary[code] = Notices();
                }
                return true;
            }
        }

        private class FakeLocalData : IImportantNoticeLoalData
        {
            /// <summary>
            /// The dictionary last handed to SetNoticeDictionary; the test checks that it is the
            /// same instance the list returns.
            /// </summary>
            public Dictionary<string, List<ImportantNoticeInfo>> Saved;
            public bool Save() { return true; }
            public void Delete() { }
            public List<ImportantSettingData> GetImportantNoticeData() { return null; }
            public ImportantSettingData GetByProductCode(string pCode) { return null; }
            public void SetImportantNotice(string pCode, List<ImportantNoticeInfo> NoticeInfo) { }
            public void SetNoticeDictionary(Dictionary<string, List<ImportantNoticeInfo>> NoticeDictionary) { Saved = NoticeDictionary; }
        }

        /// <summary>
        /// fromTo gives one serial range, From then To, so it needs two values when any are given.
        /// With none, the notice has no range and holds for every serial.
        /// </summary>
        private static ImportantNoticeInfo Notice(string id, string importance, DateTime updated, params string[] fromTo)
        {
            var notice = new ImportantNotice { ID = id, UpdateDateTime = updated, RelateURL = "https://notice.example/" + id };
            notice.SetImportance(importance);
            if (fromTo.Length > 0)
            {
                notice.SerialNoRange = new List<SerialNoRange> { new SerialNoRange { From = fromTo[0], To = fromTo[1] } };
            }
            return new ImportantNoticeInfo { Notice = notice };
        }

        #endregion

        [Fact]
        public void NoticesAreFilteredBySerialAndKeepTheirReadState() => UiThread.Run(async () =>
        {
            DateTime day = new DateTime(2024, 1, 1);
            // Captured by the Notices lambda; moving it a day later makes the next Get return N1
            // as updated.
            DateTime serialUpdated = day;
            var provider = new FakeProvider();
            provider.Notices = () => new List<ImportantNoticeInfo>
            {
                Notice("N1", "A", serialUpdated, "S000", "S9"),
                Notice("N2", "B", day, "T000", "T999"),
                Notice("N3", "C", day),
            };
            var local = new FakeLocalData();
            var notices = new ImportantNoticeList(provider, local, true);
            var manager = new ImportantNoticeMgr(notices);

            // One network printer whose identification reads P1 / S1.
            var printManager = new DeviceModelTests.FakePrintManager { Connection_Net = new DeviceModelTests.FakeConnection() };
            printManager.Devices.Add(DeviceModelTests.Printer("One", DeviceModelTests.Ip("10.0.0.1")));
            var list = new DeviceList(printManager, new DeviceModelTests.FakeScanManager(), null, notices);
            await list.Update();

            await manager.Update(false, list);
            // The device's notify status and URLs are read from the list only after this call.
            list.UpdateImportantNotice();

            // S1 lies in S000..S9; N2's range does not hold it; N3 has no range.
            Assert.Equal(new[] { "N1", "N3" }, notices.GetImportantNoticeInfo("P1").Select(n => n.Notice.ID).OrderBy(n => n));
            Assert.Same(local.Saved["P1"], notices.GetImportantNoticeInfo("P1"));
            PhysicalDevice device = list.Devices.Single();
            // N1 carries importance A and N3 importance C; the device shows A.
            Assert.Equal(DeviceNotifyInfo.DEVICE_NOTIFYSTATUS.IMPORTANCE_A, device.NotifyInfo.NotifyStatus);
            Assert.Equal(2, device.GetImportantNoticeURL().Count());

            // Opening the notices marks them read; the next automatic check keeps that.
            device.ReadImportantNotice();
            await manager.Update(false, list);
            list.UpdateImportantNotice();
            Assert.All(notices.GetImportantNoticeInfo("P1"), n => Assert.True(n.bRead));
            Assert.Equal(DeviceNotifyInfo.DEVICE_NOTIFYSTATUS.NONE, device.NotifyInfo.NotifyStatus);

            // A notice updated on the server is new and unread again.
            serialUpdated = day.AddDays(1);
            // No UpdateImportantNotice here: the asserts read the notice list directly.
            await manager.Update(false, list);
            Assert.False(notices.GetImportantNoticeInfo("P1").Single(n => n.Notice.ID == "N1").bRead);
            Assert.True(notices.GetImportantNoticeInfo("P1").Single(n => n.Notice.ID == "N3").bRead);

            // A manual check shows every notice as unread.
            await manager.Update(true, list);
            // A manual check (true) resets the read state of every notice, even unchanged ones
            // like N3.
            Assert.All(notices.GetImportantNoticeInfo("P1"), n => Assert.False(n.bRead));
        });
    }
}

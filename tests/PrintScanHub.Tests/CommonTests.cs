using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.ImportantNotice;
using PrintScanHub.Common;
using PrintScanHub.Common.Log;
using PrintScanHub.Controller.Device;
using PrintScanHub.Controller.ImportantNotice;
using PrintScanHub.Controller.PullScan;
using Xunit;
using Utilities = PrintScanHub.Common.Utilities;

namespace PrintScanHub.Tests
{
    public class CommonTests
    {
        /// <summary>
        /// Each property of Properties.Resources reads its key from the resx and gives the text
        /// that its doc comment in Resources.Designer.cs quotes.
        /// </summary>
        [Fact]
        public void EveryResourceKeyGivesTheTextOfItsComment()
        {
            string designer = File.ReadAllText(Path.Combine(RepoRoot(), "PrintScanHub", "src", "Properties", "Resources.Designer.cs"));
            // Singleline lets the lazy text run over several doc lines. It stops at the first "."
            // that ends a line before "</summary>".
            MatchCollection entries = Regex.Matches(designer,
                @"similar to (.*?)\.\r?\n\s*/// </summary>\s*public static string (\w+) ", RegexOptions.Singleline);

            // Fixes the count, so a regex that stopped matching cannot pass by checking nothing.
            Assert.Equal(317, entries.Count);
            foreach (Match entry in entries)
            {
                // Doc comments continue lines with "///" and escape characters as entities, so
                // both are undone before comparing.
                string expected = WebUtility.HtmlDecode(Regex.Replace(entry.Groups[1].Value, @"\r?\n[ \t]*///", "\n"));
                // A name with no property gives null here, and the test then fails with an
                // exception.
                PropertyInfo property = typeof(PrintScanHub.Properties.Resources).GetProperty(entry.Groups[2].Value);
                Assert.Equal(expected, (string)property.GetValue(null));
            }
        }

        /// <summary>
        /// The package's values come from the file installed beside the program; a name it does
        /// not hold is reported and leaves the value as it was.
        /// </summary>
        [Fact]
        public void VariablePointForPackageReadsItsFile()
        {
            string feature = string.Empty;
            string url = string.Empty;
            string missing = "kept";

            Assert.Equal(VariablePointForPackage.ERROR_STATE.NONE, VariablePointForPackage.GetValue("VP_CloudServiceHubFeature", ref feature, null));
            Assert.Equal(VariablePointForPackage.ERROR_STATE.NONE, VariablePointForPackage.GetValue("VP_ImportantNoticeDistributionServerURL", ref url));
            Assert.Equal(VariablePointForPackage.ERROR_STATE.VALUE_NOT_FOUND, VariablePointForPackage.GetValue("VP_NoSuchValue", ref missing, null));

            // Convert.ToString(true) is "True", the form the file holds.
            Assert.Equal(Convert.ToString(true), feature);
            Assert.StartsWith("http://127.0.0.1:", url);
            Assert.Equal("kept", missing);
        }

        /// <summary>
        /// Logger hands each message to FileLogger, which traces it with the calling method and the
        /// level; the log file's listener adds the time, process and thread.
        /// </summary>
        [Fact]
        public void LoggerWritesThroughFileLogger()
        {
            string folder = Path.Combine(Path.GetTempPath(), "psh-log-" + Guid.NewGuid().ToString("N"));
            string path = Path.Combine(folder, "Log", "Log.csv");
            CustomTraceListener listener = new CustomTraceListener(path);
            // Logger.Instance is static, so the old one is put back in finally.
            ILogger previous = Logger.Instance;
            Trace.Listeners.Add(listener);
            try
            {
                // FileLogger's constructor only adds the boot line; it reads App, a WPF Application,
                // which does not load here, so the logger is made without it.
                Logger.Instance = (ILogger)RuntimeHelpers.GetUninitializedObject(typeof(FileLogger));

                Logger.WriteInfo("device {0} ready", "log-test-1");
                Logger.WriteError("device {0} failed", "log-test-2");
            }
            finally
            {
                Logger.Instance = previous;
                Trace.Listeners.Remove(listener);
                listener.Close();
            }

            // Read only after the listener is closed, so everything written is in the file.
            string[] lines = File.ReadAllLines(path);
            Directory.Delete(folder, true);

            // Time is left free. Then come the process id, the thread id, the caller with its
            // line, the level and the quoted message.
            Assert.Matches("^[^,]+," + Environment.ProcessId + @",\d+,PrintScanHub\.Tests\.CommonTests\.LoggerWritesThroughFileLogger:\d+,Information,""device log-test-1 ready""$",
                Assert.Single(lines, x => x.Contains("log-test-1")));
            Assert.EndsWith(",Error,\"device log-test-2 failed\"", Assert.Single(lines, x => x.Contains("log-test-2")));
        }

        /// <summary>
        /// A log file grown past maxSize (in KB) is moved to Log.csv.bak before the next message,
        /// which starts a new file.
        /// </summary>
        [Fact]
        public void OversizeLogMovesToBackup()
        {
            string folder = Path.Combine(Path.GetTempPath(), "psh-log-" + Guid.NewGuid().ToString("N"));
            string path = Path.Combine(folder, "Log.csv");
            Directory.CreateDirectory(folder);
            // 3000 bytes is past the 1 KB limit set below.
            File.WriteAllText(path, new string('x', 3000));
            CustomTraceListener listener = new CustomTraceListener(path);
            // Set before the first write, so that write finds the file oversize.
            listener.Attributes["maxSize"] = "1";

            listener.WriteLine("after the backup");
            listener.Close();

            // The backup holds the old file unchanged.
            Assert.Equal(3000, new FileInfo(path + ".bak").Length);
            Assert.Equal("after the backup", File.ReadAllText(path).TrimEnd());
            Directory.Delete(folder, true);
        }

        private static string RepoRoot([CallerFilePath] string thisFile = "")
        {
            // CallerFilePath is this source file's path at build time. Two levels up from
            // tests/PrintScanHub.Tests is the repository root, so the test needs the sources
            // there.
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(thisFile), "..", ".."));
        }
    }

    /// <summary>
    /// user.config through PortableSettingsProviderEx. The lists it fills are static, as are the
    /// ones of the notice tests, so both share a collection.
    /// </summary>
    [Collection("User settings")]
    public class SettingsTests
    {
        /// <summary>
        /// The five settings kept from static lists, and a plain one, are written to user.config
        /// and read back by a new provider, which fills the lists again.
        /// </summary>
        [Fact]
        public void SettingsRoundTripThroughUserConfig()
        {
            string folder = Path.Combine(Path.GetTempPath(), "psh-settings-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                // As Settings does: the values are loaded (from no file yet), changed and saved.
                SettingsPropertyCollection properties = PrintScanHub.Properties.Settings.Default.Properties;
                FolderSettingsProvider provider = new FolderSettingsProvider(folder);
                // Loaded before the static lists are set, as Settings loads from a folder with no
                // file yet.
                SettingsPropertyValueCollection written = provider.GetPropertyValues(new SettingsContext(), properties);

                ImportantNoticeInfo notice = new ImportantNoticeInfo();
                notice.Notice.ID = "N1";
                // DateTime equality ignores Kind, so the later assert compares ticks only.
                notice.Notice.UpdateDateTime = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);
                notice.Notice.SetImportance("B");
                notice.Notice.RelateURL = "http://127.0.0.1/notices/N1";
                notice.Notice.SerialNoRange = new List<SerialNoRange> { new SerialNoRange { From = "SN000", To = "SN500" } };
                // Marks the notice read, which bRead checks after the round trip.
                notice.Read();

                ComunityCtrl.m_ListCommunityData = new List<SNMPSettingData> { new SNMPSettingData { LogicalDeviceName = "Printer A", LogicalDeviceCategory = "NET", CommunityName = "private", IsNeedCommunity = true } };
                IdentificationCtrl.m_ListIdentificationData = new List<IdentificationSettingData> { new IdentificationSettingData { LogicalDeviceName = "Printer A", LogicalDeviceCategory = "NET", SerialNumber = "SN100", ProductCode = "P100", FirmwareVersion = "1.2" } };
                Utilities.m_ProviderListScanIconSettingData = new List<ScanIconSettingData> { new ScanIconSettingData { PhysicalDevice = "Printer A", ScanDeviceId = "scanner-1" } };
                ImportantNoticeLoalData.m_ListImportantNoticeData = new List<ImportantSettingData> { new ImportantSettingData { ProductionCode = "P100", NoticeInfo = new List<ImportantNoticeInfo> { notice } } };
                Utilities.m_ScanSettingCurrentList = new List<ScanSettingsCurrent> { new ScanSettingsCurrent { DisplayName = "Scanner 1", PhysicalDeviceID = "Printer A", BrightnessCurrent = 10, FileNameCurrent = "scan", IsSaveSinglePageCurrent = true } };

                written["DefaultDevice"].PropertyValue = "Printer A";
                provider.SetPropertyValues(new SettingsContext(), written);

                // Emptied so that what is found after reading can only have come from user.config.
                ComunityCtrl.m_ListCommunityData = new List<SNMPSettingData>();
                IdentificationCtrl.m_ListIdentificationData = new List<IdentificationSettingData>();
                Utilities.m_ProviderListScanIconSettingData = new List<ScanIconSettingData>();
                ImportantNoticeLoalData.m_ListImportantNoticeData = new List<ImportantSettingData>();
                Utilities.m_ScanSettingCurrentList = new List<ScanSettingsCurrent>();

                SettingsPropertyValueCollection read = new FolderSettingsProvider(folder).GetPropertyValues(new SettingsContext(), properties);

                Assert.Equal("Printer A", read["DefaultDevice"].PropertyValue);
                // Not set here: the saved default comes back as an int.
                Assert.Equal(5, read["RetryTimes"].PropertyValue);

                SNMPSettingData community = Assert.Single(ComunityCtrl.m_ListCommunityData);
                Assert.Equal(("Printer A", "NET", "private", true), (community.LogicalDeviceName, community.LogicalDeviceCategory, community.CommunityName, community.IsNeedCommunity));

                IdentificationSettingData identification = Assert.Single(IdentificationCtrl.m_ListIdentificationData);
                Assert.Equal(("SN100", "P100", "1.2"), (identification.SerialNumber, identification.ProductCode, identification.FirmwareVersion));

                ScanIconSettingData scanIcon = Assert.Single(Utilities.m_ProviderListScanIconSettingData);
                Assert.Equal(("Printer A", "scanner-1"), (scanIcon.PhysicalDevice, scanIcon.ScanDeviceId));

                ImportantSettingData noticeSetting = Assert.Single(ImportantNoticeLoalData.m_ListImportantNoticeData);
                ImportantNoticeInfo readNotice = Assert.Single(noticeSetting.NoticeInfo);
                Assert.Equal("P100", noticeSetting.ProductionCode);
                Assert.True(readNotice.bRead);
                Assert.Equal(("N1", "B", "http://127.0.0.1/notices/N1"), (readNotice.Notice.ID, readNotice.Notice.Importance, readNotice.Notice.RelateURL));
                Assert.Equal(notice.Notice.UpdateDateTime, readNotice.Notice.UpdateDateTime);
                SerialNoRange range = Assert.Single(readNotice.Notice.SerialNoRange);
                Assert.Equal(("SN000", "SN500"), (range.From, range.To));

                ScanSettingsCurrent scanCurrent = Assert.Single(Utilities.m_ScanSettingCurrentList);
                Assert.Equal(("Scanner 1", "Printer A", 10, "scan", true), (scanCurrent.DisplayName, scanCurrent.PhysicalDeviceID, scanCurrent.BrightnessCurrent, scanCurrent.FileNameCurrent, scanCurrent.IsSaveSinglePageCurrent));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// PortableSettingsProviderEx kept in a folder of the test's own.
        /// </summary>
        private class FolderSettingsProvider : PortableSettingsProviderEx
        {
            private readonly string m_Folder;

            public FolderSettingsProvider(string folder)
            {
                m_Folder = folder;
            }

            /// <summary>
            /// Points the provider at the test's folder instead of the program's.
            /// </summary>
            public override string GetAppPath()
            {
                return m_Folder;
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.Device;
using PrintScanHub.Controller;
using PrintScanHub.Controller.Device;
using PrintScanHub.Properties;
using Xunit;

namespace PrintScanHub.Tests
{
    /// <summary>
    /// Network and USB printers, job lists, the SNMP community and dummy devices, through the
    /// program's connections against the native stand-ins (stubs/native; the simulated devices are
    /// files in Data beside them, one per address, written by each test).
    /// The SNMP community test shares the user settings (and ComunityCtrl's list) with the
    /// settings tests, hence the collection.
    /// </summary>
    [Collection("User settings")]
    public class DeviceTests
    {
        private static readonly string DataDir = Path.Combine(AppContext.BaseDirectory, "Data");

        /// <summary>
        /// A simulated network printer idle, then jammed, then low on toner: the status text of
        /// each; one that does not answer to the community gives none.
        /// </summary>
        [Fact]
        public void NetworkPrinterStatusIdleJammedLowToner()
        {
            Connection_Net net = new Connection_Net();
            PrinterSetting printer = new PrinterSetting();

            LogicalDevice dev = NetworkPrinter("127.0.1.1", "PSH Tests Status Printer");
            Assert.True(net.GetPrinterStatus(ref printer, dev, true));
            Assert.Equal(Resources.UID_NET_STATUS_N_IDLE, printer.Status);
            Assert.True(printer.IsConnected);
            Assert.Equal(AccessDeviceType.NbDevice, dev.AccessDeviceType);

            NetworkPrinter("127.0.1.1", dev.Name, "1.3.6.1.2.1.25.3.5.1.2.1 x 04 00");
            Assert.True(net.GetPrinterStatus(ref printer, dev, true));
            Assert.Equal(Resources.UID_NET_STATUS_E_JAMMED, printer.Status);

            NetworkPrinter("127.0.1.1", dev.Name, "1.3.6.1.2.1.25.3.5.1.2.1 x 20 00");
            Assert.True(net.GetPrinterStatus(ref printer, dev, true));
            Assert.Equal(Resources.UID_NET_STATUS_W_LOWTONER, printer.Status);

            NetworkPrinter("127.0.1.1", dev.Name, "community private");
            Assert.False(net.GetPrinterStatus(ref printer, dev, true));
            Assert.False(printer.IsConnected);
            Assert.Equal(0, dev.VersionSNMP);
        }

        /// <summary>
        /// The detail status lines and the identification of a network printer; a model without
        /// detail status gives the hint text, and an OB device is read at its own OIDs.
        /// </summary>
        [Fact]
        public void NetworkPrinterDetailStatusAndIdentification()
        {
            Connection_Net net = new Connection_Net();
            PrinterSetting printer = new PrinterSetting();
            LogicalDevice dev = NetworkPrinter("127.0.1.2", "PSH Tests Detail Printer",
                "1.3.6.1.2.1.43.18.1.1.8.1.1 s Paper jam in tray 2",
                "1.3.6.1.2.1.43.18.1.1.8.1.2 s Toner low (Black)");

            Assert.True(net.GetListStatus(ref printer, dev));
            Assert.Equal("Paper jam in tray 2\nToner low (Black)", printer.ListStatus);

            IdentificationInfo info = new IdentificationInfo();
            Assert.Equal(DEVICECONNECTIONRESULT.Success, net.GetDeviceIdentification(dev, ref info));
            Assert.Equal("TC100001", info.ProductionCode);
            Assert.Equal("123456", info.SerialNo);
            Assert.Equal("1.02.03", info.FWVersion);

            NetworkPrinter("127.0.1.2", dev.Name, "1.3.6.1.2.1.1.2.0 o 1.3.6.1.4.1.297.1.11.93.1.99.1.1",
                "1.3.6.1.2.1.43.18.1.1.8.1.1 s Paper jam in tray 2", "accesstype 2",
                "1.3.6.1.4.1.297.2.9999.960.1.2.0 s TC200002");
            Assert.True(net.GetListStatus(ref printer, dev));
            Assert.Equal(Resources.UID_DEVICE_DETAIL_STATE_CLICK_BUTTON, printer.ListStatus);
            info = new IdentificationInfo();
            Assert.Equal(DEVICECONNECTIONRESULT.Success, net.GetDeviceIdentification(dev, ref info));
            Assert.Equal(AccessDeviceType.OBDevice, dev.AccessDeviceType);
            Assert.Equal("TC200002", info.ProductionCode);
        }

        /// <summary>
        /// The job list of a printer with two jobs of this client, one cancelled through the SET
        /// (its state read back as the job page does when jobs are not monitored), and the history
        /// file restoring what the device no longer gives. The list update itself (Connection_Net,
        /// PrintJobListMibAccess.UpdateJobList) reads the job-info records through App, a WPF type
        /// that does not load here.
        /// </summary>
        [Fact]
        public async Task JobListCancelAndHistory()
        {
            DateTime start = DateTime.Now.AddMinutes(-30);
            LogicalDevice printer = NetworkPrinter("fd00::103", "PSH Tests Job Printer",
                "1.3.6.1.4.1.253.8.59.16.1.1.4.150.1 x " + DateAndTime(start),
                "1.3.6.1.4.1.253.8.59.16.1.1.4.150.2 x " + DateAndTime(start.AddMinutes(5)));
            // The job page's cancel setup (ManagementInfo.InitializeJobCancelCtrl) reads an IPv6
            // printer through a device of its own on the target's port.
            PhysicalDevice target = new PhysicalDevice(new List<LogicalDevice>() { printer }, null, null, null, null);
            LogicalDevice dev = new LogicalDevice(DeviceType.PRINT, printer.Name, "", target.getPortInfo(), "", "", "");
            string ipAddress = target.getIpAddress();
            string community;
            int version = 0;
            Assert.True(new Connection_Net().SetTargerPrinter(dev, out community, ref version));

            PrintJobListMibAccess access = new PrintJobListMibAccess();
            access.GetJobOid(version, ipAddress, community, string.Empty);
            Assert.Equal("1.3.6.1.4.1.253.8.59.6.1.1.3.150.1", access.GetJobOid(version, ipAddress, community, "1234.5001"));
            string oid = access.GetJobOid(version, ipAddress, community, "1234.5002");
            Assert.Equal("1.3.6.1.4.1.253.8.59.6.1.1.3.150.2", oid);

            string monitor = Settings.Default.IsMonitorPrintJob;
            Settings.Default.IsMonitorPrintJob = "Off";
            try
            {
                Assert.Equal(PrintJobStatusDetail.cancelled, await access.SetJobCancel(oid, version));
            }
            finally
            {
                Settings.Default.IsMonitorPrintJob = monitor;
            }

            string history = HistoryFile(dev.Name);
            List<LogicalDevice> devices = new List<LogicalDevice>() { dev };
            PrintJob done = new PrintJob() { JobClientID = "1234.5001", PrintDocumentName = "report.txt", AddressInfo = "Tray1", JobKind = JobKind.Print, StatusDetail = PrintJobStatusDetail.success, JobTimeStart = start };
            PrintJob cancelled = new PrintJob() { JobClientID = "1234.5002", PrintDocumentName = "slides.pdf", AddressInfo = "Tray1", JobKind = JobKind.Print, StatusDetail = PrintJobStatusDetail.cancelled, JobTimeStart = start.AddMinutes(5) };
            Assert.True(PrintJobFile.Write(devices, new List<PrintJob>() { done, cancelled }));
            Assert.True(File.Exists(history));

            // The device gives the second job again, not yet read: the file fills in the rest.
            PrintJob again = new PrintJob() { JobClientID = "1234.5002", JobTimeStart = start.AddMinutes(5) };
            List<PrintJob> merged = PrintJobFile.Merge(devices, new List<PrintJob>() { again });
            File.Delete(history);
            Assert.Equal(new[] { "1234.5002", "1234.5001" }, merged.Select(j => j.JobClientID));
            Assert.Equal(PrintJobStatusDetail.cancelled, merged[0].StatusDetail);
            Assert.Equal("slides.pdf", merged[0].PrintDocumentName);
            Assert.Equal("Tray1", merged[0].AddressInfo);

            // An address that the file lacks is kept from the device, so the job stays listed.
            Assert.True(PrintJobFile.Write(devices, new List<PrintJob>() { new PrintJob() { JobClientID = "1234.5003", AddressInfo = string.Empty, JobTimeStart = start } }));
            merged = PrintJobFile.Merge(devices, new List<PrintJob>() { new PrintJob() { JobClientID = "1234.5003", AddressInfo = "Tray2", JobTimeStart = start } });
            File.Delete(history);
            Assert.Equal("Tray2", merged.Single().AddressInfo);
        }

        /// <summary>
        /// A USB printer's status, toners (sorted cyan, magenta, yellow, black) and trays from its
        /// status report; a printer that USBAccessLib cannot reach is not supported.
        /// </summary>
        [Fact]
        public void UsbPrinterStatusTonersAndTrays()
        {
            Connection_USB usb = new Connection_USB();
            PrinterSetting printer = new PrinterSetting();
            LogicalDevice dev = new LogicalDevice(DeviceType.PCL, "SampleUSBPrinter", null, new PortInfo(PortType.USB, string.Empty, string.Empty, "USB001", string.Empty));

            Assert.True(usb.CheckSupportPrinter(dev.Name));
            Assert.True(usb.GetPrinterStatus(ref printer, dev, true));
            Assert.Equal(Resources.UID_READY_STAND_BY, printer.Status);

            Assert.Equal(new[] { Resources.UID_MNG_TONER_CYAN, Resources.UID_MNG_TONER_MAGENTA, Resources.UID_MNG_TONER_YELLOW, Resources.UID_MNG_TONER_BLACK,
                                 Resources.UID_DDS_TONER_TRAY1, Resources.UID_DDS_TONER_TRAY2, Resources.UID_DDS_TONER_MPF },
                         printer.DetailStatus.Select(d => d.Name));
            Assert.Equal(new[] { 60, 10, 0, 80 }, printer.DetailStatus.Take(4).Select(d => d.TonerValue));
            Assert.Equal(new[] { Resources.UID_DDS_TONER_NORMAL, Resources.UID_DDS_TONER_CHANGE_TONER_REQUEST, Resources.UID_DDS_TONER_REPLACE_TONER, Resources.UID_DDS_TONER_NORMAL,
                                 Resources.UID_DDS_TONER_NORMAL, Resources.UID_DDS_TONER_SET_PAPER, Resources.UID_DDS_TONER_SET_PAPER },
                         printer.DetailStatus.Select(d => d.Status));
            Assert.Equal(Visibility.Visible, printer.DetailStatus[5].VisibleAlert);
            Assert.Equal(Visibility.Hidden, printer.DetailStatus[6].VisibleAlert);

            dev.Name = "PSH Tests No USB Printer";
            Assert.False(usb.CheckSupportPrinter(dev.Name));
            Assert.False(usb.GetPrinterStatus(ref printer, dev, true));
            Assert.False(printer.IsConnected);
        }

        /// <summary>
        /// A community stored for a device is kept Base64-encoded in user.config, read back into
        /// the list and used for the device, which answers to no other.
        /// </summary>
        [Fact]
        public void CommunityStoredAndReadBack()
        {
            Connection_Net net = new Connection_Net();
            LogicalDevice dev = NetworkPrinter("127.0.1.4", "PSH Tests Community Printer", "community private");
            string community;
            int version = 0;
            // A device set to need no community is asked with "public", which it does not answer.
            ComunityCtrl.SetDefaultCommunityData(dev.Name, dev.GetDeviceCategory(), null, false);
            Assert.False(net.SetTargerPrinter(dev, out community, ref version));

            ComunityCtrl.SetDefaultCommunityData(dev.Name, dev.GetDeviceCategory(), "private", true);
            Assert.True(ComunityCtrl.SaveCommunityData());
            Assert.Contains("<CommunityName>cHJpdmF0ZQ==</CommunityName>", Settings.Default.SNMPSettings);
            ComunityCtrl.m_ListCommunityData.Clear();
            Settings.Default.Reload();
            Assert.NotNull(Settings.Default.SNMPSettings);

            Assert.True(net.SetTargerPrinter(dev, out community, ref version));
            Assert.Equal("private", community);
        }

        /// <summary>
        /// Dummy mode: the device list built by the dummy managers from the sample XML, a printer
        /// and a scanner on one port making one MFP.
        /// </summary>
        [Fact]
        public async Task DummyDeviceListFromSampleXml()
        {
            // The samples are installed beside the program only for the list's making: their presence
            // switches the program to dummy devices.
            string folder = Path.GetDirectoryName(DummyMethod.PathFileDummy);
            Directory.CreateDirectory(folder);
            foreach (string file in Directory.GetFiles(Path.Combine(RepoRoot(), "PrintScanHub", "DummyDeviceData")))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
            }
            DummyMethod.CreateInstance();
            Directory.Delete(folder, true);

            // The device icon (WPF) does not load here; the list is built without it.
            DeviceList list = new DeviceList(new PrinterCtrl_Dummy(), new ScanCtrl_Dummy(), null);
            await list.Update();

            PhysicalDevice device = Assert.Single(list.Devices);
            Assert.Equal(DeviceFunction.MFP, device.DeviceFunction);
            Assert.Equal("Sample Printer", device.DisplayName);
            Assert.Equal(new[] { "Sample Printer", "Sample Scanner" }, device.RelatedLogicalDevices.Select(d => d.Name).OrderBy(n => n));
            Assert.Equal("127.0.0.1", device.getPortInfo().ToString());
        }

        #region Helpers

        /// <summary>
        /// Writes the sample printer (Data/127.0.0.1.mib) as the printer at address, each line
        /// replacing the sample's line of the same key; gives the device as the program lists it.
        /// </summary>
        private static LogicalDevice NetworkPrinter(string address, string name, params string[] lines)
        {
            string text = File.ReadAllText(Path.Combine(DataDir, "127.0.0.1.mib"));
            foreach (string line in lines)
            {
                string key = Regex.Escape(line.Split(' ')[0]);
                text = Regex.IsMatch(text, "(?m)^" + key + " ") ? Regex.Replace(text, "(?m)^" + key + " .*$", line) : text + line + "\n";
            }
            File.WriteAllText(Path.Combine(DataDir, address + ".mib"), text);

            LogicalDevice dev = new LogicalDevice();
            dev.Devicetype = DeviceType.PCL;
            dev.Name = name;
            dev.PortStr = address;
            dev.Portinfo = PrinterCtrl.CheckIpAddress(address);
            return dev;
        }

        /// <summary>
        /// SNMP DateAndTime as hex bytes (year high, year low, month, day, hour, minute, second,
        /// decisecond).
        /// </summary>
        private static string DateAndTime(DateTime time)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2} {6:X2} 00",
                time.Year / 256, time.Year % 256, time.Month, time.Day, time.Hour, time.Minute, time.Second);
        }

        /// <summary>
        /// The job history file of a device (PrintJobFile).
        /// </summary>
        private static string HistoryFile(string deviceName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                OEM.OEMString.BRD_COMPANY_NAME, "Print and Scan Hub", ("PRINTSCANHUB_" + deviceName + ".log").Replace(' ', '_'));
        }

        private static string RepoRoot([CallerFilePath] string thisFile = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(thisFile), "..", ".."));
        }

        #endregion
    }
}

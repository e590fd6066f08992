using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.Device;
using DocumentDevicePortalLibrary.ViewModel;
using DocumentDevicePortalLibrary.ViewModel.AppSettings;
using DocumentDevicePortalLibrary.ViewModel.DeviceSettings;
using PrintScanHub.Controller.Device;
using PrintScanHub.Controller.DeviceSettings;
using Xunit;

namespace PrintScanHub.Tests
{
    /// <summary>
    /// The view models that the management page, the device status window and the settings
    /// dialogs bind, fed as those views feed them. The device is read with the user's settings
    /// loaded, so these run in the settings collection too.
    /// </summary>
    [Collection("User settings")]
    public class ViewModelTests
    {
        /// <summary>
        /// The program's print manager with its network connection (SNMP through the NetAccessLib
        /// stand-in, whose printer at 127.0.0.1 is Data/127.0.0.1.mib); only the icon and the
        /// location, which come from WPF and the Windows spooler, are left out.
        /// </summary>
        private class NetworkPrinterCtrl : PrinterCtrl
        {
            public NetworkPrinterCtrl(JobListConnection connection)
            {
                Connection_Net = connection;
            }

            public override object GetIcon(List<LogicalDevice> lstDev, DeviceFunction func)
            {
                return null;
            }

            public override string GetLocation(LogicalDevice dev)
            {
                return "Room 1";
            }
        }

        /// <summary>
        /// The program's network connection, except for the job list: Connection_Net reads jobs
        /// through App.UpdateJobInfoDictionary, on the WPF Application, which a test cannot load.
        /// This one hands the device the jobs that the test puts in Jobs.
        /// </summary>
        private class JobListConnection : Connection_Net
        {
            public List<PrintJob> Jobs { get; } = new List<PrintJob>();

            public override bool UpdateJobList(PortInfo port, List<LogicalDevice> logicalDevices, List<PrintJob> targetJobList, List<PrintJob> statusChangedJobList)
            {
                targetJobList.Clear();
                targetJobList.AddRange(Jobs);
                return true;
            }
        }

        /// <summary>
        /// A network printer as the device list builds it: one print queue at the address, with job
        /// monitoring (only 127.0.0.1 answers).
        /// </summary>
        private static PhysicalDevice NetworkPrinter(string address, JobListConnection connection)
        {
            LogicalDevice queue = new LogicalDevice(DeviceType.PRINT, "Printer " + address, string.Empty,
                new PortInfo(PortType.IPv4, address, null, null, address));
            PhysicalDevice device = new PhysicalDevice_JobMonitor(new List<LogicalDevice>() { queue }, new NetworkPrinterCtrl(connection), null, null, null);
            device.AddUpdateDictionary();
            return device;
        }

        /// <summary>
        /// Opening device management fills the page from the device: name, address and location
        /// at once, then status, detail, identification and at most 1000 jobs when the device
        /// answers; a refresh that finds no jobs empties the list.
        /// </summary>
        [Fact]
        public async Task ManagementInfoFillsStatusDetailAndJobsFromTheDevice()
        {
            JobListConnection connection = new JobListConnection();
            for (int i = 0; i < 1001; i++)
            {
                connection.Jobs.Add(new PrintJob() { JobClientID = "1234." + i, PrintDocumentName = "job" + i, StatusDetail = PrintJobStatusDetail.SUCCEEDED });
            }
            ManagementInfoViewModel viewModel = new ManagementInfoViewModel(NetworkPrinter("127.0.0.1", connection));

            await viewModel.UpdateManagementinfoForeground();

            Assert.Equal("Printer 127.0.0.1", viewModel.DeviceName);
            Assert.Equal("127.0.0.1", viewModel.DisplayIpAddress);
            Assert.Equal("Room 1", viewModel.Location);
            Assert.Equal(Properties.Resources.UID_NET_STATUS_N_IDLE, viewModel.Status);
            Assert.Equal(string.Empty, viewModel.DetailStatus);
            Assert.Equal("123456", viewModel.SerialNo);
            Assert.Equal("1.02.03", viewModel.FWVersion);
            Assert.Equal(1000, viewModel.JobList.Count);
            Assert.Equal(2, viewModel.RowSpanListStatus);
            Assert.False(viewModel.BeforeUpdate());

            connection.Jobs.Clear();
            await viewModel.UpdateInForeground(viewModel.TargetDevice, true, false);

            Assert.Empty(viewModel.JobList);
            Assert.Equal(3, viewModel.RowSpanListStatus);
            Assert.Equal("Printer 127.0.0.1", viewModel.DeviceName);
        }

        /// <summary>
        /// The device status window's refresh shows the printer's status; a device that does not
        /// answer is left unconnected, which the window then reports.
        /// </summary>
        [Fact]
        public async Task DeviceStatusUpdateShowsThePrintersStatus()
        {
            DeviceStatusViewModel viewModel = new DeviceStatusViewModel(NetworkPrinter("127.0.0.1", new JobListConnection()));

            await viewModel.Update();

            Assert.True(viewModel.Device.Printer.IsConnected);
            Assert.Equal(Properties.Resources.UID_NET_STATUS_N_IDLE, viewModel.Status);

            DeviceStatusViewModel absent = new DeviceStatusViewModel(NetworkPrinter("127.0.0.2", new JobListConnection()));

            await absent.Update();

            Assert.False(absent.Device.Printer.IsConnected);
        }
    }

    /// <summary>
    /// The settings dialogs' view models over the user's settings (user.config).
    /// </summary>
    [Collection("User settings")]
    public class SettingsViewModelTests
    {
        /// <summary>
        /// The push-scan dialog opens with the saved folder and action; a folder that no longer
        /// exists falls back to My Pictures and an unknown action to "open with the viewer".
        /// </summary>
        [Fact]
        public void PushScanSettingsOpenWithTheSavedOrDefaultValues()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            Properties.Settings.Default.DefaultScanFolder = folder;
            Properties.Settings.Default.ActionAfterScan = (int)Enum.PUSH_SCAN_SETTING_OPEN_ACTION.EXPLORER;

            PushScanSettingViewModel saved = OpenPushScanSettings();

            Assert.Equal(folder, saved.pushScanSettingModel.pushScanSetting.DefaultScanFolder);
            Assert.False(saved.pushScanSettingModel.pushScanSetting.ActionAfterScan);

            Directory.Delete(folder);
            Properties.Settings.Default.ActionAfterScan = 7;

            PushScanSettingViewModel fallback = OpenPushScanSettings();

            Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), fallback.pushScanSettingModel.pushScanSetting.DefaultScanFolder);
            Assert.True(fallback.pushScanSettingModel.pushScanSetting.ActionAfterScan);
        }

        /// <summary>
        /// As PushScan's Loaded handler sets the dialog up.
        /// </summary>
        private static PushScanSettingViewModel OpenPushScanSettings()
        {
            PushScanSettingViewModel viewModel = new PushScanSettingViewModel();
            viewModel.IFdeviceSettings = new PushScanSettingCtrl();
            viewModel.SetDefaultPushScanSettings();
            return viewModel;
        }

        /// <summary>
        /// The notice settings window saves its check box as "True"/"False"; the next window's
        /// view model reads the saved text back from user.config, and only "True" turns it on.
        /// </summary>
        [Fact]
        public void NoticeSettingsViewModelReadsTheSavedValueBack()
        {
            string before = Properties.Settings.Default.IsAutoMonitorUpdateInfo;
            try
            {
                foreach (bool value in new[] { false, true })
                {
                    Properties.Settings.Default.IsAutoMonitorUpdateInfo = value.ToString();
                    Properties.Settings.Default.Save();

                    UpdateSettingsViewModel next = new UpdateSettingsViewModel(new Properties.Settings().IsAutoMonitorUpdateInfo);

                    Assert.Equal(value, next.updateSettings.IsAutoMonitorUpdateInfo);
                }
                Assert.False(new UpdateSettingsViewModel("true").updateSettings.IsAutoMonitorUpdateInfo);
            }
            finally
            {
                Properties.Settings.Default.IsAutoMonitorUpdateInfo = before;
                Properties.Settings.Default.Save();
            }
        }
    }
}

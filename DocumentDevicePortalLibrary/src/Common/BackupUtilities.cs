using System.Collections.Generic;
using System.Collections.ObjectModel;
using DocumentDevicePortalLibrary.Model.Device;

namespace DocumentDevicePortalLibrary.Common
{
    /// <summary>
    /// Keeps the state of the physical devices across a rebuild of the device list: what was
    /// read from each device and its notification. Devices are matched by PhysicalDeviceID.
    /// </summary>
    public static class BackupUtilities
    {
        #region Fields

        /// <summary>
        /// One lock guards both dictionaries, so no backup can swap a dictionary while a restore
        /// reads it.
        /// </summary>
        private static readonly object m_Lock = new object();
        private static Dictionary<string, PhysicalDevice> m_PhysicalDevices = new Dictionary<string, PhysicalDevice>();
        private static Dictionary<string, DeviceNotifyInfo> m_NotifyInfos = new Dictionary<string, DeviceNotifyInfo>();

        #endregion

        #region Methods

        public static void BackupPhysicalDevice(ObservableCollection<PhysicalDevice> devices)
        {
            lock (m_Lock)
            {
                // A fresh dictionary on each backup, so devices missing from this list are never
                // restored later. A duplicate PhysicalDeviceID keeps the last device.
                m_PhysicalDevices = new Dictionary<string, PhysicalDevice>();
                foreach (PhysicalDevice device in devices)
                {
                    m_PhysicalDevices[device.PhysicalDeviceID] = device;
                }
            }
        }

        /// <summary>
        /// Gives each device the readings, printer state and print flags of its backed-up
        /// namesake; DeviceInfo pieces are taken only for the keys the new device has.
        /// </summary>
        public static void RestorePhysicalDevice(ObservableCollection<PhysicalDevice> devices)
        {
            lock (m_Lock)
            {
                foreach (PhysicalDevice device in devices)
                {
                    PhysicalDevice backup;
                    // Skipped when there is no backup, or when the list still holds the very same
                    // object and there is nothing to copy.
                    if (!m_PhysicalDevices.TryGetValue(device.PhysicalDeviceID, out backup) || backup == device)
                    {
                        continue;
                    }
                    foreach (var pair in backup.DeviceInfoDictionary)
                    {
                        // Keys the new device lacks are dropped, and keys only the new device has
                        // keep their own values.
                        if (device.DeviceInfoDictionary.ContainsKey(pair.Key))
                        {
                            device.DeviceInfoDictionary[pair.Key] = pair.Value;
                        }
                    }
                    device.Printer = backup.Printer;
                    device.bPrintProcessing = backup.bPrintProcessing;
                    device.nCountNewJobs = backup.nCountNewJobs;
                }
            }
        }

        public static void BackupDeviceNotifyInfo(ObservableCollection<PhysicalDevice> devices)
        {
            lock (m_Lock)
            {
                // Replaced whole, as for the physical devices. A restore touches only devices that
                // have a backed-up entry.
                m_NotifyInfos = new Dictionary<string, DeviceNotifyInfo>();
                foreach (PhysicalDevice device in devices)
                {
                    m_NotifyInfos[device.PhysicalDeviceID] = device.NotifyInfo;
                }
            }
        }

        public static void RestoreDeviceNotifyInfo(ObservableCollection<PhysicalDevice> devices)
        {
            lock (m_Lock)
            {
                foreach (PhysicalDevice device in devices)
                {
                    DeviceNotifyInfo backup;
                    if (m_NotifyInfos.TryGetValue(device.PhysicalDeviceID, out backup))
                    {
                        // A backed-up null is restored as null too.
                        device.NotifyInfo = backup;
                    }
                }
            }
        }

        #endregion
    }
}

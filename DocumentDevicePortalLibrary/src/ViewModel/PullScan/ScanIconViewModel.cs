/*
 * Mirrors the device list received from the server into a collection of ScanIcon entries and
 * tracks which icon is current. LoadListScanIcon rebuilds the collection from scratch.
 * ReloadListScanIcon updates the existing collection in place: it drops icons whose device is
 * gone, renames those still present and inserts new ones. In both methods, the icon whose device
 * ID equals the target device's ID becomes CurrentScanIcon, its name is mirrored into
 * ScannerIconName, and IsDisplayListScanIcon is recalculated. Exceptions inside either load are
 * caught and logged, so a failure can leave the collection partly updated.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.Device;

namespace DocumentDevicePortalLibrary.ViewModel.PullScan
{
    public class ScanIconViewModel : PropertyChangedBase
    {
        #region Constructor

        public ScanIconViewModel()
        {
            this.ListScanIcon = new ObservableCollection<ScanIcon>();
        }

        #endregion

        #region Property

        /// <summary>
        /// List StanIcon
        /// </summary>
        public ObservableCollection<ScanIcon> ListScanIcon { get; set; }
        
        /// <summary>
        /// Current ScanIcon 
        /// </summary>
        public ScanIcon CurrentScanIcon 
        {
            get
            {
                return this._currentScanIcon;
            }
            // There is no equality check, so every assignment raises notifications and writes a
            // log line through ScannerIconName; assigning null sets the name to empty.
            set
            {
                this._currentScanIcon = value;
                this.ScannerIconName = this._currentScanIcon == null ? string.Empty : this._currentScanIcon.Name;
                this.OnPropertyChanged("CurrentScanIcon");
            }
        }
        private ScanIcon _currentScanIcon;

        /// <summary>
        /// Current ScanIcon Name
        /// </summary>
        public string ScannerIconName
        {
            get
            {
                return this._scannerIconName;
            }
            // Private setter, so the name changes only through CurrentScanIcon or the reload
            // method.
            private set
            {
                this._scannerIconName = value;
                Logger.WriteInfo("Current scan icon name: {0}", this._scannerIconName);
                this.OnPropertyChanged("ScannerIconName");
            }
        }
        private string _scannerIconName = string.Empty;

        /// <summary>
        /// Check for visible list scanner.
        /// </summary>
        public bool IsDisplayListScanIcon
        {
            get
            {
                return this._isDisplayListScanIcon;
            }
            // Private setter, written only by the two load methods.
            private set
            {
                this._isDisplayListScanIcon = value;
                this.OnPropertyChanged("IsDisplayListScanIcon");
            }
        }
        private bool _isDisplayListScanIcon;


        #endregion

        #region Method

        /// <summary>
        /// Load list scan icon which response rom server.
        /// </summary>
        /// <param name="listScanner">list scan icon</param>
        /// <param name="targetScan">target scan icon</param>
        public void LoadListScanIcon(List<LogicalDevice> listScanner, LogicalDevice targetScan)
        {
            try
            {
                // Both arguments are dereferenced in the loop, so the load runs only when both
                // are given.
                if (listScanner != null && targetScan != null)
                {
                    // Clearing first discards the icons from any earlier load. CurrentScanIcon is
                    // not cleared, so if no device matches targetScan it keeps the icon it held
                    // before.
                    this.ListScanIcon.Clear();
                    foreach (LogicalDevice itemScanner in listScanner)
                    {
                        string name = itemScanner.Name;
                        // Non-empty names are wrapped on both sides in the Unicode left-to-right
                        // mark U+200E, while null or empty names are kept as they are. The log
                        // line below records the unwrapped name.
                        if (!string.IsNullOrEmpty(itemScanner.Name))
                        {
                            name = "\u200E" + itemScanner.Name + "\u200E";
                        }
                        ScanIcon scanner = new ScanIcon(itemScanner.DeviceId, name);
                        Logger.WriteInfo("Create ScannerIcon: deviceId= {0}, name= {1}", itemScanner.DeviceId, itemScanner.Name);
                        this.ListScanIcon.Add(scanner);

                        // DeviceId.Equals throws if the target's DeviceId is null, and the
                        // exception is caught below. If several devices share the target's ID, the
                        // last one becomes current.
                        if (targetScan.DeviceId.Equals(itemScanner.DeviceId))
                        {
                            this.CurrentScanIcon = scanner;
                        }
                    }

                    // Example: none or one device gives false, and two or more give true.
                    this.IsDisplayListScanIcon = this.ListScanIcon.Count > 1;
                }
            }
            catch (Exception ce)
            {
                Logger.WriteError(ce);
            }
        }

        /// <summary>
        /// Reload list scan icon when response from server.
        /// </summary>
        /// <param name="listScanner">list scan icon</param>
        /// <param name="targetScan">target scan icon</param>
        public void ReloadListScanIcon(List<LogicalDevice> listScanner, LogicalDevice targetScan)
        {
            try
            {
                if (listScanner != null && targetScan != null)
                {
                    int count = this.ListScanIcon.Count;
                    // Walks backwards so that removing an entry does not shift the entries still
                    // to be visited.
                    for (int i = count - 1; i >= 0; i--)
                    {
                        ScanIcon itemScanner = this.ListScanIcon[i];
                        // An icon is kept only if some device in the new list has the same ID.
                        if (listScanner.Where(entity => entity.DeviceId.Equals(itemScanner.DeviceID)).Count() == 0)
                        {
                            Logger.WriteInfo("Remove ScannerIcon: deviceId= {0}, name= {1}", itemScanner.DeviceID, itemScanner.Name);
                            this.ListScanIcon.Remove(itemScanner);
                        }
                    }

                    foreach (LogicalDevice item in listScanner)
                    {
                        // After the removal pass, every remaining icon matches a device in the new
                        // list, so a miss here means a new device.
                        ScanIcon scanner = this.ListScanIcon.Where(entity => entity.DeviceID.Equals(item.DeviceId)).FirstOrDefault();
                        if (scanner == null)
                        {
                            string name = item.Name;
                            if (!string.IsNullOrEmpty(item.Name))
                            {
                                name = "\u200E" + item.Name + "\u200E";
                            }
                            scanner = new ScanIcon(item.DeviceId, name);
                            Logger.WriteInfo("Add ScannerIcon: deviceId= {0}, name= {1}", item.DeviceId, item.Name);
                            // The new icon goes in at the device's position in the new list.
                            // Example: icons A and C with the new list A, B, C put B at index 1.
                            // Icons already present keep their order, so with icons C and A and
                            // the list A, C, B, the new B lands at index 2, after C and A.
                            this.ListScanIcon.Insert(listScanner.IndexOf(item), scanner);

                            if (targetScan.DeviceId.Equals(item.DeviceId))
                            {
                                // CurrentScanIcon is replaced only when it is empty or points at
                                // another device, so an icon that is already current is not
                                // reassigned and raises no extra notification.
                                if (this.CurrentScanIcon == null || !targetScan.DeviceId.Equals(this.CurrentScanIcon.DeviceID))
                                {
                                    this.CurrentScanIcon = scanner;
                                }
                            }
                        }
                        else
                        {
                            string oldname = scanner.Name;

                            string newname = item.Name;
                            if (!string.IsNullOrEmpty(item.Name))
                            {
                                newname = "\u200E" + item.Name + "\u200E";
                            }
                            // Existing icons are renamed in place, using the same wrapping as new
                            // ones, rather than being replaced.
                            scanner.Name = newname;
                            Logger.WriteInfo("Reset ScannerIcon: deviceId= {0}, oldname= {1}, newname{2}", scanner.DeviceID, oldname, scanner.Name);

                            if (targetScan.DeviceId.Equals(scanner.DeviceID))
                            {
                                if (this.CurrentScanIcon == null || !targetScan.DeviceId.Equals(this.CurrentScanIcon.DeviceID))
                                {
                                    this.CurrentScanIcon = scanner;
                                }
                            }
                        }
                    }

                    // Refreshes the name directly, because renaming the current icon in place does
                    // not go through the CurrentScanIcon setter. If the target device is absent,
                    // CurrentScanIcon keeps its earlier icon, which may already have been removed
                    // from the collection.
                    this.ScannerIconName = this._currentScanIcon == null ? string.Empty : this._currentScanIcon.Name;
                    this.IsDisplayListScanIcon = this.ListScanIcon.Count > 1;
                }
            }
            catch (Exception ce)
            {
                Logger.WriteError(ce);
            }
        }
        #endregion
    }
}

/*
 * Keeps the identification of a device (product code, serial number, firmware version) and
 * refreshes it from the connection. The constructor seeds it from the stored default
 * identification. Update queries the device and, on success, writes the result back to the default
 * store. When a query fails or returns nothing, the last good values are kept, or else everything
 * is cleared. A copy taken at the start of each Update is what makes that fallback possible.
 */
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using System.Collections.Generic;

namespace DocumentDevicePortalLibrary.Model.Device
{
    public class DeviceInfo_Identification : DeviceInfo
    {
        /// <summary>
        /// 機種（型番の末尾-XXを除いたもの。)のIdentification情報。
        /// </summary>
        private IdentificationInfo IDinfo = new IdentificationInfo();
        /// <summary>
        /// Snapshot of IDinfo taken at the start of every Update. It is used as the fallback when a
        /// query yields no usable values.
        /// </summary>
        private IdentificationInfo IDInfoBackup = new IdentificationInfo();

        /// <summary>
        /// Returns the same instance every time. Copy, Restore and DeleteStatus change it in place,
        /// so any caller holding this reference sees each update.
        /// </summary>
        public IdentificationInfo Identificationinfo
        {
            get
            {
                return this.IDinfo;
            }
        }


        public DeviceInfo_Identification()
        {
        }
        /// <summary>
        /// Loads the stored identification for the device's name and category. If the connection or
        /// its identification store is null, or no entry exists, IDinfo stays empty. logicalDevice
        /// must be non-null whenever the store is present.
        /// </summary>
        public DeviceInfo_Identification(LogicalDevice logicalDevice, IConnection devcon)
        {
            if ((devcon != null) && (devcon.IIdentification != null))
            {
                IdentificationSettingData IDsetting = devcon.IIdentification.GetIdentificationById(logicalDevice.Name, logicalDevice.GetDeviceCategory());

                if (IDsetting != null)
                {
                    var IDinfo = new IdentificationInfo();
                    IDinfo.UpdateStatus(IDsetting.ProductCode, IDsetting.SerialNumber, IDsetting.FirmwareVersion);

                    this.Restore(IDinfo);
                }
            }
        }

        /// <summary>
        /// Outcomes: OK with valid data stores and saves the new values and returns true. FAIL with
        /// a valid backup, or OK with empty data, restores the backup and returns true. Any other
        /// result, or a null or empty device list, clears the values, saves the cleared state and
        /// returns false. devcon must not be null.
        /// </summary>
        public override bool Update(List<LogicalDevice> RelatedLogicalDevices, IConnection devcon, ref PrinterSetting printer)
        {
            //差戻用情報
            this.Backup();

            if ((RelatedLogicalDevices != null) && (RelatedLogicalDevices.Count > 0))
            {
                IdentificationInfo Info = new IdentificationInfo();

                // Only the first related logical device is queried. The others in the list are
                // ignored.
                DEVICECONNECTIONRESULT ret = devcon.GetDeviceIdentification(RelatedLogicalDevices[0], ref Info);

                //成功していて、情報が取れているとき
                if ((ret == DEVICECONNECTIONRESULT.OK) && (Info.HasValidValue() == true))
                {
                    //情報更新
                    this.Identificationinfo.Copy(Info);

                    //DefaultIdentificationにも保存
                    if (devcon.IIdentification != null)
                    {
                        devcon.IIdentification.SetDefaultIdentificationData(RelatedLogicalDevices[0].Name, RelatedLogicalDevices[0].GetDeviceCategory(), this.Identificationinfo);
                        devcon.IIdentification.SaveIdentificationData();
                    }

                    Logger.WriteInfo("IdentificationInfo Update Success : {0} {1} {2}", this.Identificationinfo.ProductionCode, this.Identificationinfo.SerialNo, this.Identificationinfo.FWVersion);
                    return true;
                }
                else if (((ret == DEVICECONNECTIONRESULT.FAIL) && (this.IDInfoBackup.HasValidValue() == true))  //失敗したが、有効な情報が残っているとき
                    || ((ret == DEVICECONNECTIONRESULT.OK) && (Info.HasValidValue() == false)))   //成功しているが、情報が空のとき
                {
                    // In the OK-but-empty case the backup is restored even if it is itself empty,
                    // and the method still returns true.
                    this.Identificationinfo.Copy(this.IDInfoBackup);

                    Logger.WriteInfo("IdentificationInfo Update Fail(Use before data) : {0} {1} {2}", this.Identificationinfo.ProductionCode, this.Identificationinfo.SerialNo, this.Identificationinfo.FWVersion);
                    return true;
                }
            }

            // Reached for results other than OK and FAIL, for FAIL with no valid backup, and when
            // there is no device to query.
            Logger.WriteInfo("IdentificationInfo Update Fail");

            //失敗したときは、情報を削除する
            this.Identificationinfo.DeleteStatus();

            //DefaultIdentificationにも保存
            if ((devcon.IIdentification != null) && (RelatedLogicalDevices != null) && (RelatedLogicalDevices.Count > 0))
            {
                // Saving the cleared values means the next construction from the store also starts
                // empty, instead of reviving old data.
                devcon.IIdentification.SetDefaultIdentificationData(RelatedLogicalDevices[0].Name, RelatedLogicalDevices[0].GetDeviceCategory(), this.Identificationinfo);
                devcon.IIdentification.SaveIdentificationData();
            }

            return false;
        }
        private void Backup()
        {
            this.IDInfoBackup.Copy(this.Identificationinfo);
        }

        public void Restore(IdentificationInfo iden)
        {
            this.Identificationinfo.Copy(iden);
        }
    }
}

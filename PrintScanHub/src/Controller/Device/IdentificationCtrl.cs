/*
 * Stores per-device identification data (product code, serial number, firmware version), keyed by
 * logical device name and category. The list is static, so every IdentificationCtrl instance reads
 * and edits the same entries. SetDefaultIdentificationData changes them in memory, and
 * SaveIdentificationData writes the whole list as XML into the application settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;


namespace PrintScanHub.Controller.Device
{
    public class IdentificationCtrl : IIdentification
    {
        /// <summary>
        /// Static, so the controller owned by each connection object still works on this single
        /// list.
        /// </summary>
        public static List<IdentificationSettingData> m_ListIdentificationData = new List<IdentificationSettingData>();

        #region Method
        /// <summary>
        /// Persists all entries, not only the changed ones. Returns false and logs the error when
        /// serialization or saving throws.
        /// </summary>
        public bool SaveIdentificationData()
        {
            bool result = false;

            try
            {
                if (null != Properties.Settings.Default)
                {
                    Properties.Settings.Default.IdentificationSettings =
                         Common.Utilities.ObjectToXml(m_ListIdentificationData);
                    Properties.Settings.Default.Save();
                    result = true;
                }
            }
            catch(Exception ex)
            {
                result = false;
                Logger.WriteError(ex);
            }

            return result;
        }

        public List<IdentificationSettingData> GettIdentificationData()
        {
            return m_ListIdentificationData;
        }

        /// <summary>
        /// Returns the first case-sensitive match on both keys, or null. An exception is logged and
        /// also yields null, so callers cannot tell the two cases apart.
        /// </summary>
        public IdentificationSettingData GetIdentificationById(string logicalName, string deviceCategory)
        {
            try
            {
                return m_ListIdentificationData.Where(entity =>
                                        entity.LogicalDeviceName.Equals(logicalName) &&
                                        entity.LogicalDeviceCategory.Equals(deviceCategory)).FirstOrDefault();
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                return null;
            }
        }

        /// <summary>
        /// Has four outcomes: an existing entry with valid identification is updated, an existing
        /// entry with invalid identification is removed, a new valid one is added, and a new
        /// invalid one is ignored. Empty keys do nothing, and a null identification throws inside
        /// the try and is only logged.
        /// </summary>
        public void SetDefaultIdentificationData(string logicalName, string deviceCategory, IdentificationInfo identification)
        {
            try
            {
                if (!string.IsNullOrEmpty(logicalName) && !string.IsNullOrEmpty(deviceCategory))
                {
                    IdentificationSettingData entity =
                     GetIdentificationById(logicalName, deviceCategory);
                    if (null != entity) // check if  LogicalName and DeviceCategory already exist
                    {
                        if (identification.HasValidValue()) //update value
                        {
                            entity.SerialNumber = identification.SerialNo;
                            entity.ProductCode = identification.ProductionCode;
                            entity.FirmwareVersion = identification.FWVersion;
                        }
                        else
                        {
                            m_ListIdentificationData.Remove(entity);
                        }
                    }
                    else
                    {
                        if (identification.HasValidValue()) //add before saving.
                        {
                            // The constructor takes product code, then serial number, then
                            // firmware version.
                            entity = new IdentificationSettingData(logicalName, deviceCategory, identification.ProductionCode, identification.SerialNo, identification.FWVersion);
                            m_ListIdentificationData.Add(entity);
                        }
                       
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }
        #endregion Method
    }
}

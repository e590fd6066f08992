/*
 * Keeps an in-memory table of per-device SNMP community settings in one static list shared by the
 * whole process, keyed by logical device name plus device category. SetDefaultCommunityData adds
 * or updates entries, GetCommunityById looks them up, and SaveCommunityData writes the whole list
 * as XML into the application settings, so edits stay in memory until that save runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using PrintScanHub.Common;


namespace PrintScanHub.Controller.Device
{
    public static class ComunityCtrl
    {
    /// <summary>
    /// Shared by every caller, and the class takes no lock around edits or saves.
    /// </summary>
    public static List<SNMPSettingData> m_ListCommunityData = 
        new List<SNMPSettingData>();

    #region Method
    /// <summary>
    /// Serializes the entire list, not a single entry, into the SNMPSettings setting and persists
    /// it. Returns false and logs when serialization or saving throws.
    /// </summary>
    public static bool SaveCommunityData()
        {
            bool result = false;

            try
            {
                if (null != Properties.Settings.Default)
                {
                    Properties.Settings.Default.SNMPSettings =
                         Common.Utilities.ObjectToXml(m_ListCommunityData);
                    Properties.Settings.Default.Save();
                    result = true;
                }
            }
            catch (Exception ex)
            {
                result = false;
                Logger.WriteError(ex);
            }

            return result;

        }

        public static List<SNMPSettingData> GetListCommunityData()
        {
            return m_ListCommunityData;
        }

        /// <summary>
        /// Returns the first entry whose name and category both match with case-sensitive Equals,
        /// or null when none matches. If the lookup throws, a new blank entry is returned instead,
        /// and that entry is not added to the list.
        /// </summary>
        public static SNMPSettingData GetCommunityById(string logicalName, string deviceCategory)
        {
            try
            {
                return m_ListCommunityData.Where(entity =>
                                         entity.LogicalDeviceName.Equals(logicalName) &&
                                         entity.LogicalDeviceCategory.Equals(deviceCategory)).FirstOrDefault();
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                return new SNMPSettingData(string.Empty, string.Empty, string.Empty, true);
            }
        }

        /// <summary>
        /// Adds or updates one entry and does nothing when the name or category is null or empty.
        /// The community is stored as returned by Utilities.Base64Encode; an empty or null
        /// community is stored as an empty string. For an existing entry, both fields are
        /// overwritten.
        /// </summary>
        public static void SetDefaultCommunityData(string logicalName, string deviceCategory, string community,bool isNeedComunity)
        {
            try
            {
                if (!string.IsNullOrEmpty(logicalName) && !string.IsNullOrEmpty(deviceCategory))
                {
                    string _community = string.Empty;
                    if (!string.IsNullOrEmpty(community))
                    {
                        _community = Utilities.Base64Encode(community);
                    }

                    SNMPSettingData entity =
                      GetCommunityById(logicalName, deviceCategory);
                    if (null != entity) // check if  LogicalName and DeviceCategory already exist
                    {
                        //update value
                        entity.IsNeedCommunity = isNeedComunity;
                        entity.CommunityName = _community;
                    }
                    else
                    {
                        entity = new SNMPSettingData(logicalName, deviceCategory, _community, isNeedComunity);
                        m_ListCommunityData.Add(entity);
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

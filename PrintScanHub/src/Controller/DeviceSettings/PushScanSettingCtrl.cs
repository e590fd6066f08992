/*
 * Reads, checks and stores the push-scan settings kept in the application's Properties.Settings.
 * The constructor repairs bad stored values in memory before anything reads them: a missing folder
 * becomes the user's Pictures folder, and an undefined action becomes VIEWER. Those repairs reach
 * storage only if SaveConfig later calls Save. GetSettingFromFileConfig wraps the current values
 * in a PushScanSetting. SaveConfig runs CheckFolderPermission first and writes and saves only when
 * it returns NOT_ERROR.
 */
using System;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.DeviceSettings;
using PrintScanHub.Common;
using System.IO;
using System.Security.AccessControl;

namespace PrintScanHub.Controller.DeviceSettings
{
    public class PushScanSettingCtrl : IDeviceSettings
    {
        public PushScanSettingCtrl()
        {
            SetDefaultValue();
        }

        private void SetDefaultValue()
        {
            Logger.WriteInfo("SetDefaultValue DefaultScanFolder: ");
            Logger.WriteInfo("SetDefaultValue ActionAfterScan: {0}", Properties.Settings.Default.ActionAfterScan);

            // Directory.Exists also returns false for a null or empty path, so an unset folder
            // falls back to Pictures too.
            if (!System.IO.Directory.Exists(Properties.Settings.Default.DefaultScanFolder))
            {
                Logger.WriteInfo("Properties.Settings.Default.DefaultScanFolder not exist");
                Properties.Settings.Default.DefaultScanFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            }

            // System.Enum is written out in full because Enum in this file names the type that
            // holds PUSH_SCAN_SETTING_OPEN_ACTION. The stored int is tested against that enum's
            // defined values.
            if (!System.Enum.IsDefined(typeof(Enum.PUSH_SCAN_SETTING_OPEN_ACTION), Properties.Settings.Default.ActionAfterScan))
            {
                Properties.Settings.Default.ActionAfterScan = (int)Enum.PUSH_SCAN_SETTING_OPEN_ACTION.VIEWER;
            }
        }

        public PushScanSetting GetSettingFromFileConfig()
        {
            var settings = Properties.Settings.Default;

            Logger.WriteInfo("GetSettingFromFileConfig DefaultScanFolder: ");
            Logger.WriteInfo("GetSettingFromFileConfig ActionAfterScan: {0}", settings.ActionAfterScan);
            // The constructor receives the stored int action, while callers read ActionAfterScan
            // back as a bool.
            var pushScanSetting = new PushScanSetting(settings.DefaultScanFolder, settings.ActionAfterScan);

            return pushScanSetting;
        }

        public Enum.PUSH_SCAN_SETTING_ERROR_CODE SaveConfig(PushScanSetting pushScanSetting)
        {
            if (pushScanSetting == null)
            {
                // A null setting is reported as NO_PERMISSION and nothing is written.
                return Enum.PUSH_SCAN_SETTING_ERROR_CODE.NO_PERMISSION;
            }
            var check = CheckFolderPermission(pushScanSetting.DefaultScanFolder);

            if (check == Enum.PUSH_SCAN_SETTING_ERROR_CODE.NOT_ERROR)
            {
                Properties.Settings.Default.DefaultScanFolder = pushScanSetting.DefaultScanFolder;
                // The bool is mapped back to the stored int: true becomes VIEWER and false becomes
                // EXPLORER. This is the reverse of how GetInfoFromArgument reads it.
                Properties.Settings.Default.ActionAfterScan = (pushScanSetting.ActionAfterScan) ? (int)Enum.PUSH_SCAN_SETTING_OPEN_ACTION.VIEWER : (int)Enum.PUSH_SCAN_SETTING_OPEN_ACTION.EXPLORER;
                Properties.Settings.Default.Save();
            }
            return check;
        }

        /// <summary>
        /// Checks run in a fixed order, and the first failure wins: an empty path gives PATH_EMPTY,
        /// a missing directory gives PATH_NOT_EXIST, and a CheckFolderAccess result of 2 gives
        /// PATH_TOO_LARGE. After that, a missing read right or an access result of 0 gives
        /// NO_PERMISSION.
        /// </summary>
        public Enum.PUSH_SCAN_SETTING_ERROR_CODE CheckFolderPermission(string path)
        {
            try
            {
                if (String.IsNullOrEmpty(path))
                {
                    return Enum.PUSH_SCAN_SETTING_ERROR_CODE.PATH_EMPTY;
                }

                DirectoryInfo dirInfo = new DirectoryInfo(path);
                if (!dirInfo.Exists)
                {
                    return Enum.PUSH_SCAN_SETTING_ERROR_CODE.PATH_NOT_EXIST;
                }

                var checkResult = Utilities.CheckFolderAccess(path);
                if (checkResult == 2)
                {
                    return Enum.PUSH_SCAN_SETTING_ERROR_CODE.PATH_TOO_LARGE;
                }

                // Access results other than 0 and 2 pass this step, provided the read-rights check
                // succeeds.
                if (!Utilities.CheckAccessControlType(new DirectoryInfo(path), FileSystemRights.Read) || checkResult == 0)
                {
                    return Enum.PUSH_SCAN_SETTING_ERROR_CODE.NO_PERMISSION;
                }

                return Enum.PUSH_SCAN_SETTING_ERROR_CODE.NOT_ERROR;
            }
            catch (PathTooLongException ex)
            {
                // A path-length exception is reported the same way as an access result of 2.
                Logger.WriteError(ex);
                return Enum.PUSH_SCAN_SETTING_ERROR_CODE.PATH_TOO_LARGE;
            }
            catch (ArgumentException ex)
            {
                // DirectoryInfo throws ArgumentException for malformed paths, such as invalid
                // characters, and such paths are treated as not existing.
                Logger.WriteError(ex);
                return Enum.PUSH_SCAN_SETTING_ERROR_CODE.PATH_NOT_EXIST;
            }
            catch (Exception ex)
            {
                // Any other failure is reported as missing permission.
                Logger.WriteError(ex);
                return Enum.PUSH_SCAN_SETTING_ERROR_CODE.NO_PERMISSION;
            }
        }
    }
}

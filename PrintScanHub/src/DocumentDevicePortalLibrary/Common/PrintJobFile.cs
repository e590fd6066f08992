/*
 * Keeps a per-unit job history in JSON files under the user's application data folder, so that
 * jobs reported by a device can be combined with jobs saved earlier. Merge reads the saved file
 * for the first unit, or for the first other unit that has one, copies missing details from saved
 * jobs into the device's jobs, and then filters and trims the combined list. Write saves a list to
 * the first unit's file and copies that file for every other unit name. Both use the same path
 * scheme, so a file written by Write is the one a later Merge reads back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DocumentDevicePortalLibrary.Model.Device;
using DocumentDevicePortalLibrary.Entities;
using System.IO;
using DocumentDevicePortalLibrary.Model.CloudService;
using System.Reflection;

namespace DocumentDevicePortalLibrary.Common
{
    class PrintJobFile
    {
        /// <summary>
        /// Returns a list that is never null. On success it holds the device jobs first and then
        /// the saved jobs with other JobClientIDs, before filtering and sorting. An empty
        /// logicalDevices list throws at the index below and ends in the catch block.
        /// </summary>
        public static List<PrintJob> Merge(List<LogicalDevice> logicalDevices, List<PrintJob> targetJobList)
        {
            List<PrintJob> rsltJobList = null;
            string targetFilePath = "";
            try
            {
                string dirPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData),
                                                PrintScanHub.OEM.OEMString.BRD_COMPANY_NAME,
                                                ((AssemblyProductAttribute)System.Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute))).Product);
                targetFilePath = PrintScanHub.OEM.OEMString.DEVICEID + "_" + logicalDevices[0].Name + ".log";
                // Characters that are not allowed in a file name become underscores, and so do
                // spaces afterwards. For example, a unit named "Printer A/B" gives DEVICEID +
                // "_Printer_A_B.log".
                targetFilePath = new string(targetFilePath.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c).ToArray()).Replace(' ', '_');
                targetFilePath = Path.Combine(dirPath, targetFilePath);

                // If no unit has a file, targetFilePath is left pointing at the last unit's file
                // name. Only the catch block uses it then.
                bool isExists = File.Exists(targetFilePath);
                if (!isExists)
                {
                    //復元用のファイルが無い場合に、他ユニットで保存したファイルの読込みを試みる。
                    for(int i=1; i<logicalDevices.Count; i++)
                    {
                        targetFilePath = PrintScanHub.OEM.OEMString.DEVICEID + "_" + logicalDevices[i].Name + ".log";
                        targetFilePath = new string(targetFilePath.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c).ToArray()).Replace(' ', '_');
                        targetFilePath = Path.Combine(dirPath, targetFilePath);
                        isExists = File.Exists(targetFilePath);
                        if (isExists)
                        {
                            break;
                        }
                    }
                }

                if (isExists)
                {
                    string tmpStr = System.IO.File.ReadAllText(targetFilePath);
                    // Saved jobs pass through PrintJobTemp in both directions: Write builds
                    // PrintJobTemp from PrintJob before serializing, and PrintJob is rebuilt from
                    // it here.
                    List<PrintJobTemp> tmpJobList = JsonParser.Parse<List<PrintJobTemp>>(tmpStr);
                    List<PrintJob> fileJobList = new List<PrintJob>();
                    foreach (PrintJobTemp job in tmpJobList)
                    {
                        fileJobList.Add(new PrintJob(job));
                    }

                    //復元する際は、ファイルで補完されうるパラメータはアップデートする。
                    foreach (PrintJob targetJob in targetJobList)
                    { 
                        // Every file job is checked against every device job. If the file holds
                        // the same JobClientID twice, both entries are applied in file order, so
                        // the later non-empty AddressInfo wins.
                        foreach (PrintJob fileJob in fileJobList)
                        {
                            if (targetJob.JobClientID == fileJob.JobClientID)
                            {
                                // AddressInfo is taken from the file whenever it is not empty
                                // there, unlike the other fields, which are only filled when the
                                // device value is unknown or empty.
                                if (!string.IsNullOrEmpty(fileJob.AddressInfo))
                                {
                                    targetJob.AddressInfo = fileJob.AddressInfo;
                                }
                                if(targetJob.StatusDetail == PrintJobStatusDetail.UNKNOWN)
                                {
                                    targetJob.StatusDetail = fileJob.StatusDetail;
                                }
                                if (targetJob.EcoLevel == PrintScanHub.Constants.VALUE_ECO_LEVEL_UNKNOWN)
                                {
                                    targetJob.EcoLevel = fileJob.EcoLevel;
                                }
                                if (string.IsNullOrEmpty(targetJob.PrintDocumentName))
                                {
                                    targetJob.PrintDocumentName = fileJob.PrintDocumentName;
                                }
                                if (targetJob.JobKind == JobKind.INVALID)
                                {
                                    targetJob.JobKind = fileJob.JobKind;
                                }
                                if (string.IsNullOrEmpty(targetJob.SendSheets))
                                {
                                    targetJob.SendSheets = fileJob.SendSheets;
                                }
                                int parseInt32Value;
                                // The value is checked after the fill, so a non-numeric count from
                                // either the device or the file ends up null. TryParse also fails
                                // on null, so a count still missing stays null.
                                if (!Int32.TryParse(targetJob.SendSheets, out parseInt32Value))
                                {
                                    targetJob.SendSheets = null;
                                }
                                if (string.IsNullOrEmpty(targetJob.SendImpressions))
                                {
                                    targetJob.SendImpressions = fileJob.SendImpressions;
                                }
                                if (!Int32.TryParse(targetJob.SendImpressions, out parseInt32Value))
                                {
                                    targetJob.SendImpressions = null;
                                }
                            }
                        }
                    }
                    //JobClientIDの一致するjobはtargetJobListを優先する。
                    foreach (PrintJob targetJob in targetJobList)
                    {
                        // This removes every file entry with a matched ID, duplicates included, so
                        // each device job appears only once in the result.
                        fileJobList.RemoveAll(item => item.JobClientID == targetJob.JobClientID);
                    }
                    //fileJobListの先頭にtargetJobListを配置する
                    fileJobList.InsertRange(0, targetJobList);
                    // The device-first order from InsertRange does not survive the sort further
                    // down. It only decides order between jobs with equal start times, because
                    // List.Sort is not stable.
                    rsltJobList = fileJobList;
                }
                else
                {
                    if (!Directory.Exists(dirPath))
                    {
                        Directory.CreateDirectory(dirPath);
                    }
                    // A new list: the caller clears its own list before copying the result back.
                    rsltJobList = new List<PrintJob>(targetJobList);
                }

                //SQ02以外のプリンタのジョブかつ宛先のないジョブは、古いログが残っている可能性があるため削除する。
                if (logicalDevices[0].AccessDeviceType != AccessDeviceType.SQ02)
                {
                    // This filter also applies to jobs that came from the device, not only to
                    // those read from the file.
                    rsltJobList.RemoveAll(item => string.IsNullOrEmpty(item.AddressInfo));
                }
                //日数オーバーのジョブを削除
                rsltJobList.RemoveAll(item => PrintScanHub.Properties.Settings.Default.MaxJobDay < ((DateTime.Now - item.JobTimeStart).TotalDays));
                //ジョブ履歴開始時間順に並び変える
                rsltJobList.Sort((a, b) => { return b.JobTimeStart.CompareTo(a.JobTimeStart); });
                //件数オーバーのジョブを削除
                if (rsltJobList.Count > PrintScanHub.Properties.Settings.Default.MaxJobNumber)
                {
                    // For example, with MaxJobNumber 100 and 130 jobs, this removes 30 entries
                    // from index 100 onward, keeping the 100 newest.
                    rsltJobList.RemoveRange(PrintScanHub.Properties.Settings.Default.MaxJobNumber, (rsltJobList.Count - PrintScanHub.Properties.Settings.Default.MaxJobNumber));
                }

            }
            catch (Exception ex) {
                // This handler catches failures from path building, reading, parsing and filtering
                // alike.
                Logger.WriteError(ex);
                // On any failure the caller's jobs are returned unchanged (in a new list), with no
                // age, count or address filtering applied.
                rsltJobList = new List<PrintJob>(targetJobList);
                // The path deleted here is whichever one was last assigned, so a file that failed
                // to read or parse is not read again by the next Merge. The delete has its own
                // empty handler, so a failed delete is ignored and the copied list is still
                // returned.
                try
                {
                    if (File.Exists(targetFilePath))
                    {
                        File.Delete(targetFilePath);
                    }
                }
                catch (Exception) { }

            }

            return rsltJobList;
        }

        /// <summary>
        /// Returns true only after the main file and every copy have been written. Any exception,
        /// including an empty logicalDevices list, is logged and gives false. Copies made before
        /// the failure stay on disk.
        /// </summary>
        public static bool Write(List<LogicalDevice> logicalDevices, List<PrintJob> targetJobList)
        {
            try
            {
                string dirPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData),
                                                PrintScanHub.OEM.OEMString.BRD_COMPANY_NAME,
                                                ((AssemblyProductAttribute)System.Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute))).Product);
                string filePath = PrintScanHub.OEM.OEMString.DEVICEID + "_" + logicalDevices[0].Name + ".log";
                filePath = new string(filePath.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c).ToArray()).Replace(' ', '_');
                filePath = Path.Combine(dirPath, filePath);
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }
                List<PrintJobTemp> tempJobList = new List<PrintJobTemp>();
                foreach(PrintJob job in targetJobList)
                {
                    tempJobList.Add(new PrintJobTemp(job));
                }

                // Passing false for append means the file is overwritten, so it holds only the
                // list passed in.
                using (StreamWriter sw = new StreamWriter(filePath, false, Encoding.UTF8))
                {
                    string tmpStr = JsonParser.ParseToString<List<PrintJobTemp>>(tempJobList);
                    sw.WriteLine(tmpStr);
                }

                for (int i = 1; i < logicalDevices.Count; i++)
                {
                    // A unit whose name matches the first unit maps to the file just written, so
                    // it is skipped. Every other unit gets an overwriting copy, which lets Merge
                    // find a file whichever unit comes first in the list later on.
                    if(logicalDevices[0].Name != logicalDevices[i].Name)
                    {
                        string filePathForUnit = PrintScanHub.OEM.OEMString.DEVICEID + "_" + logicalDevices[i].Name + ".log";
                        filePathForUnit = new string(filePathForUnit.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c).ToArray()).Replace(' ', '_');
                        filePathForUnit = Path.Combine(dirPath, filePathForUnit);
                        File.Copy(filePath, filePathForUnit,true);
                    }

                }


                return true;

            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
            return false;
        }

    }
}

using PrintScanHub.OEM;
using System;
using System.Diagnostics;
using System.IO;

namespace PrintScanHub.Common
{
    /// <summary>
    /// Folders of the program's own data under the user's local AppData:
    /// &lt;LocalAppData&gt;\&lt;OEMString.BRD_APPDATA_PATH&gt;\&lt;name the program runs under&gt;.
    /// </summary>
    public static class AppDataPath
    {
        /// <summary>
        /// Documents downloaded from the cloud service hub.
        /// </summary>
        public static readonly string APPDATA_FOLDER_DOC_HUB = GetBasePath("DocHub");

        /// <summary>
        /// Scans saved here before they are uploaded to a cloud service.
        /// </summary>
        public static readonly string APPDATA_FOLDER_CLOUD = GetBasePath("Cloud");

        /// <summary>
        /// The base folder joined with subPath ("" for the base folder itself); the folder is
        /// created when it does not exist yet.
        /// </summary>
        public static string GetBasePath(string subPath)
        {
            string basePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                OEMString.BRD_APPDATA_PATH, Process.GetCurrentProcess().ProcessName);
            string path = Path.Combine(basePath, subPath);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Path of a saved device icon.
        /// </summary>
        public static string GetIconPath(string fileName)
        {
            return Path.Combine(GetBasePath("Icon"), fileName);
        }
    }
}

using PrintScanHub.Common.CredentialManagement;
using PrintScanHub.Controller.PullScan;
using PrintScanHub.View.MessageBox;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows;

namespace PrintScanHub.Common
{
    /// <summary>
    /// Helpers shared by the whole program. This part holds the general ones; the areas keep theirs
    /// in Utilities.&lt;Area&gt;.cs, and the ones that act on the main window are in
    /// Utilities.Window.cs.
    /// </summary>
    public static partial class Utilities
    {
        #region Shared state

        /// <summary>
        /// The progress dialog shown while scans are saved.
        /// </summary>
        public static MessageBoxEx progressDialog;

        /// <summary>
        /// The last scan settings of each scanner, kept in user.config (ScanIconSettingCurrent).
        /// </summary>
        public static List<ScanSettingsCurrent> m_ScanSettingCurrentList = new List<ScanSettingsCurrent>();

        /// <summary>
        /// The scanner chosen for each physical device, kept in user.config (DefaultScanIcon);
        /// ScanIconSettingUtils reads and changes it.
        /// </summary>
        public static List<DocumentDevicePortalLibrary.Common.ScanIconSettingData> m_ProviderListScanIconSettingData = new List<DocumentDevicePortalLibrary.Common.ScanIconSettingData>();

        /// <summary>
        /// A credential of the Windows Credential Manager (Win32 CREDENTIALW), as CredWrite takes
        /// it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CREDENTIAL
        {
            public UInt32 Flags;
            public CredentialType Type;
            public IntPtr TargetName;
            public IntPtr Comment;
            public System.Runtime.InteropServices.ComTypes.FILETIME LastWritten;
            public UInt32 CredentialBlobSize;
            public IntPtr CredentialBlob;
            public UInt32 Persist;
            public UInt32 AttributeCount;
            public IntPtr Attributes;
            public IntPtr TargetAlias;
            public IntPtr UserName;
        }

        #endregion

        #region Program

        /// <summary>
        /// Runs action on the UI thread and waits for it.
        /// </summary>
        public static void RunInUiThreadSync(System.Action action)
        {
            if (Application.Current.Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                Application.Current.Dispatcher.Invoke(action);
            }
        }

        /// <summary>
        /// A text of one of the program's assembly attributes, for example its product name.
        /// </summary>
        public static string GetAssemblyAttribute<T>(Func<T, string> value) where T : System.Attribute
        {
            T attribute = (T)System.Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(T));
            return value.Invoke(attribute);
        }

        /// <summary>
        /// A path relative to the program's folder made full. The relative paths are written with
        /// '\'; they are turned into this system's separator.
        /// </summary>
        public static string GetCurrentPathApp(string relativePath)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relativePath.Replace('\\', Path.DirectorySeparatorChar));
        }

        /// <summary>
        /// The date of a text "yyyy-MM-ddTHH:mm:ssZ" as user.config keeps it; null when the text has
        /// another form.
        /// </summary>
        public static DateTime? ConvertStrToDateUTC(string strDate)
        {
            DateTime date;
            if (DateTime.TryParseExact(strDate, "yyyy-MM-dd'T'HH:mm:ssZ", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out date))
            {
                return date;
            }
            return null;
        }

        #endregion

        #region Files and folders

        /// <summary>
        /// Deletes a file; a file that is missing or cannot be deleted is left alone.
        /// </summary>
        public static void DeleteFile(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Deletes the PDF documents downloaded into folder.
        /// </summary>
        public static void DeletePDFFileInLeia(string folder)
        {
            if (!Directory.Exists(folder))
            {
                return;
            }
            foreach (string file in Directory.GetFiles(folder, "*.pdf"))
            {
                DeleteFile(file);
            }
        }

        /// <summary>
        /// Deletes every folder inside folder, with their content.
        /// </summary>
        public static void DeleteAllFolder(string folder)
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                return;
            }
            foreach (string subFolder in Directory.GetDirectories(folder))
            {
                try
                {
                    Directory.Delete(subFolder, true);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Tries a file in the folder: 1 when one can be written, 2 when the path is too long, 0
        /// when writing is refused.
        /// </summary>
        public static int CheckFolderAccess(string path)
        {
            try
            {
                string probe = Path.Combine(path, Path.GetRandomFileName());
                using (File.Create(probe))
                {
                }
                File.Delete(probe);
                return 1;
            }
            catch (PathTooLongException)
            {
                return 2;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Whether the folder's access rules give the current user the rights, with no rule
        /// denying them.
        /// </summary>
        public static bool CheckAccessControlType(DirectoryInfo directory, FileSystemRights rights)
        {
            try
            {
                WindowsIdentity user = WindowsIdentity.GetCurrent();
                AuthorizationRuleCollection rules = directory.GetAccessControl().GetAccessRules(true, true, typeof(SecurityIdentifier));
                bool allowed = false;

                foreach (FileSystemAccessRule rule in rules)
                {
                    if (!rule.IdentityReference.Equals(user.User) && !user.Groups.Contains(rule.IdentityReference))
                    {
                        continue;
                    }
                    if ((rule.FileSystemRights & rights) != rights)
                    {
                        continue;
                    }
                    if (rule.AccessControlType == AccessControlType.Deny)
                    {
                        return false;
                    }
                    allowed = true;
                }
                return allowed;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion
    }
}

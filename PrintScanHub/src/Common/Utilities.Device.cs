using DocumentDevicePortalLibrary.Common;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;

namespace PrintScanHub.Common
{
    /// <summary>
    /// Helpers of the device area: settings kept as text, dummy device files and printer icons.
    /// </summary>
    public static partial class Utilities
    {
        #region Text

        /// <summary>
        /// The UTF-8 bytes of text as Base64 (how the SNMP community is kept).
        /// </summary>
        public static string Base64Encode(string plainText)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(plainText));
        }

        /// <summary>
        /// The text that Base64Encode gave.
        /// </summary>
        public static string Base64Decode(string base64Text)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64Text));
        }

        /// <summary>
        /// Replaces every character of text found in specialCharacters by replacement.
        /// </summary>
        public static string ReplaceSpecialCharacter(string text, char[] specialCharacters, char replacement)
        {
            foreach (char c in specialCharacters)
            {
                text = text.Replace(c, replacement);
            }
            return text;
        }

        #endregion

        #region XML

        /// <summary>
        /// The object serialized as XML text (how the device settings are kept in user.config).
        /// </summary>
        public static string ObjectToXml(object data)
        {
            XmlSerializer serializer = new XmlSerializer(data.GetType());
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, data);
                return writer.ToString();
            }
        }

        /// <summary>
        /// The object read from the XML file at path; null when the file is missing or not of
        /// that form.
        /// </summary>
        public static T ConvertXmlToObject<T>(string path) where T : class
        {
            try
            {
                if (!File.Exists(path))
                {
                    return null;
                }

                XmlSerializer serializer = new XmlSerializer(typeof(T));
                using (FileStream stream = File.OpenRead(path))
                {
                    return (T)serializer.Deserialize(stream);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                return null;
            }
        }

        #endregion

        #region Icons

        /// <summary>
        /// The image file at path, loaded whole (the file is not kept open) and frozen.
        /// </summary>
        public static BitmapImage ConvertBitmapImage(string path)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.UriSource = new Uri(path, UriKind.RelativeOrAbsolute);
            image.EndInit();
            image.Freeze();
            return image;
        }

        /// <summary>
        /// The icon image file at sourcePath; a copy is saved as PNG at savePath for later runs.
        /// </summary>
        public static BitmapImage GetIconFromFile(string sourcePath, string savePath)
        {
            BitmapImage image = ConvertBitmapImage(sourcePath);
            SavePng(image, savePath);
            return image;
        }

        /// <summary>
        /// The image resource numbered by resourceId ("-2001" or "2001") of the module at dllPath.
        /// </summary>
        public static System.Drawing.Bitmap ExtractImage(string dllPath, string resourceId)
        {
            const int LOAD_LIBRARY_AS_DATAFILE = 0x00000002;
            const int RT_RCDATA = 10;

            IntPtr module = NativeMethods.LoadLibraryEx(dllPath, IntPtr.Zero, LOAD_LIBRARY_AS_DATAFILE);
            if (module == IntPtr.Zero)
            {
                return null;
            }

            try
            {
                IntPtr id = new IntPtr(Math.Abs(int.Parse(resourceId.Trim())));
                IntPtr info = NativeMethods.FindResource(module, id, new IntPtr(RT_RCDATA));
                if (info == IntPtr.Zero)
                {
                    return null;
                }

                int size = NativeMethods.SizeofResource(module, info);
                IntPtr data = NativeMethods.LockResource(NativeMethods.LoadResource(module, info));
                byte[] bytes = new byte[size];
                Marshal.Copy(data, bytes, 0, size);
                using (MemoryStream stream = new MemoryStream(bytes))
                {
                    return new System.Drawing.Bitmap(stream);
                }
            }
            finally
            {
                NativeMethods.FreeLibrary(module);
            }
        }

        /// <summary>
        /// The bitmap as a frozen BitmapImage; it is also saved as PNG at savePath.
        /// </summary>
        public static BitmapImage ConvertBitmapToBitmapImage(System.Drawing.Bitmap bitmap, string savePath)
        {
            if (bitmap == null)
            {
                return null;
            }

            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                stream.Position = 0;
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                SavePng(image, savePath);
                return image;
            }
        }

        /// <summary>
        /// Saves the image as PNG at path; nothing is saved when path is empty.
        /// </summary>
        private static void SavePng(BitmapSource image, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            using (FileStream stream = File.Create(path))
            {
                encoder.Save(stream);
            }
        }

        #endregion
    }
}

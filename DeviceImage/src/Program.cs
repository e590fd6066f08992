/*
 * Takes an output folder from the first command-line argument and asks Windows for every device
 * interface whose class matches the selector. It writes each device's thumbnail into that folder
 * as a file named after the device with a .png extension. Main stores the folder in a static field
 * before starting the async enumeration, then blocks on it. Failures are swallowed, both for each
 * device and overall.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Windows.Devices.Enumeration;
using Windows.Storage;
using Windows.Storage.Streams;

namespace DeviceImage
{
    class Program
    {
        /// <summary>
        /// Assigned from args[0] only, before EnumerateDeviceInterfaces reads it.
        /// </summary>
        static string folderIcon = String.Empty;


        const String selector =
    "System.Devices.InterfaceClassGuid:=\"{0ECEF634-6EF0-472A-8085-5AD023ECBCCD}\"";

        static void Main(string[] args)
        {
            try
            {
                if (args.Length != 0)
                {
                    folderIcon = args[0];
                    EnumerateDeviceInterfaces().Wait();
                }
            }
            catch (Exception)
            {
            }
        }

        private static async Task EnumerateDeviceInterfaces()
        {
            DeviceInformationCollection collectionInformation;

            collectionInformation = await DeviceInformation.FindAllAsync(selector);
            foreach (var item in collectionInformation)
            {
                try
                {
                    DeviceThumbnail deviceThumbnail = null;

                    deviceThumbnail = await item.GetThumbnailAsync();

                    String filteredName;

                    // Each character that is invalid in a file name becomes '_', so "Cam: A/B"
                    // becomes "Cam_ A_B". Devices whose names filter to the same text overwrite
                    // one another's file.
                    filteredName = ReplaceSpecialCharacter(item.Name, Path.GetInvalidFileNameChars(), '_');
                    string path = Path.Combine(folderIcon, filteredName + ".png");
                    // Creates or truncates the file and releases its handle, so
                    // GetFileFromPathAsync can find it and OpenAsync can open it.
                    File.Create(path).Dispose();
                    StorageFile file = await StorageFile.GetFileFromPathAsync(path);

                    // The buffer is sized to the thumbnail stream's length so that a single
                    // ReadAsync asks for the whole image.
                    var buffer = new Windows.Storage.Streams.Buffer(Convert.ToUInt32(deviceThumbnail.Size));
                    var img = await deviceThumbnail.ReadAsync(buffer, buffer.Capacity, InputStreamOptions.None);

                    using (var outputStream = await file.OpenAsync(FileAccessMode.ReadWrite))
                    {
                        await outputStream.WriteAsync(img);
                    }
                }
                catch (Exception) { }
            }
        }
       
         public static string ReplaceSpecialCharacter(string inputName,char[] oldCharacter,char newCharacter)
        {
            string result = inputName;

            foreach (var item in oldCharacter)
            {
                // This check only skips calling Replace when the character is absent; the result
                // is the same either way.
                if (result.Contains(item))
                {
                    result= result.Replace(item, newCharacter);
                }
            }
            return result;
        }
    }
}

using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace PrintScanHub.Tests
{
    /// <summary>
    /// DeviceImage run as a user runs it, against the WinRT stand-in's device file.
    /// </summary>
    public class DeviceImageTests
    {
        /// <summary>
        /// Main is non-public, so reflection finds it and runs it in this process as a user would
        /// run it. Anything it throws arrives wrapped in TargetInvocationException.
        /// </summary>
        private static void RunDeviceImage(string[] args)
        {
            MethodInfo main = Assembly.Load("DeviceImage").GetType("DeviceImage.Program")
                .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            main.Invoke(null, new object[] { args });
        }

        private static string MakeDevices(string folder)
        {
            File.WriteAllBytes(Path.Combine(folder, "a.bin"), new byte[] { 0x89, 0x50, 0x4E, 0x47 });
            File.WriteAllBytes(Path.Combine(folder, "b.bin"), new byte[] { 1, 2, 3 });
            string list = Path.Combine(folder, "devices.txt");
            // One device per line: name, tab, image file. The slash in the first name must come
            // out as "_" in the output file name, not as a subfolder.
            File.WriteAllText(list, "Scanner A/B\t" + Path.Combine(folder, "a.bin") + "\nScanner C\t" + Path.Combine(folder, "b.bin") + "\n");
            Environment.SetEnvironmentVariable("DEVICEIMAGE_DEVICES", list);
            return list;
        }

        [Fact]
        public void WritesOneThumbnailPerDeviceUnderItsCleanedName()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            string output = Directory.CreateDirectory(Path.Combine(folder, "out")).FullName;
            MakeDevices(folder);

            RunDeviceImage(new[] { output });

            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, File.ReadAllBytes(Path.Combine(output, "Scanner A_B.png")));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(output, "Scanner C.png")));
            Assert.Equal(2, Directory.GetFiles(output).Length);
        }

        [Fact]
        public void WithNoFolderArgumentNothingIsWritten()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            MakeDevices(folder);
            string before = Environment.CurrentDirectory;
            // Any output written to a default folder would land under the searched folder. The
            // current directory is process-wide, so finally restores it.
            Environment.CurrentDirectory = folder;
            try
            {
                RunDeviceImage(new string[0]);
            }
            finally
            {
                Environment.CurrentDirectory = before;
            }

            Assert.Empty(Directory.GetFiles(folder, "*.png", SearchOption.AllDirectories));
        }
    }
}

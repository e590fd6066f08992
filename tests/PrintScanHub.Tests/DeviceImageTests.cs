using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace PrintScanHub.Tests
{
    public class DeviceImageTests
    {
        [Fact]
        public void WritesOneThumbnailPerDeviceUnderItsCleanedName()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllBytes(Path.Combine(folder, "thumb.bin"), new byte[] { 0x89, 0x50, 0x4E, 0x47 });
            string list = Path.Combine(folder, "devices.txt");
            File.WriteAllText(list, "Scanner A/B\t" + Path.Combine(folder, "thumb.bin") + "\n");
            Environment.SetEnvironmentVariable("DEVICEIMAGE_DEVICES", list);

            MethodInfo main = Assembly.Load("DeviceImage").GetType("DeviceImage.Program")
                .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            main.Invoke(null, new object[] { new[] { folder } });

            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, File.ReadAllBytes(Path.Combine(folder, "Scanner A_B.png")));
        }
    }
}

// Stand-in for the WinRT types that DeviceImage calls (Windows.Devices.Enumeration, Windows.Storage,
// Windows.Storage.Streams), which exist only on Windows. The imaging devices are read from a plain
// file that the environment variable DEVICEIMAGE_DEVICES names: one device a line, its name and the
// path of its thumbnail picture separated by a tab. With no such file there are no devices.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Windows.Storage.Streams;

namespace Windows.Devices.Enumeration
{
    /// <summary>
    /// One imaging device: its name and its thumbnail picture.
    /// </summary>
    public class DeviceInformation
    {
        public const string DevicesVariable = "DEVICEIMAGE_DEVICES";

        private readonly string m_ThumbnailPath;

        private DeviceInformation(string name, string thumbnailPath)
        {
            Name = name;
            m_ThumbnailPath = thumbnailPath;
        }

        public string Name { get; }

        /// <summary>
        /// Lists the devices of the file that DEVICEIMAGE_DEVICES names; the selector is not read.
        /// </summary>
        public static Task<DeviceInformationCollection> FindAllAsync(string selector)
        {
            string list = Environment.GetEnvironmentVariable(DevicesVariable);
            var devices = new List<DeviceInformation>();
            if (!string.IsNullOrEmpty(list) && File.Exists(list))
            {
                foreach (string line in File.ReadAllLines(list).Where(l => l.Contains('\t')))
                {
                    string[] parts = line.Split('\t');
                    devices.Add(new DeviceInformation(parts[0], parts[1]));
                }
            }
            return Task.FromResult(new DeviceInformationCollection(devices));
        }

        public Task<DeviceThumbnail> GetThumbnailAsync()
        {
            return Task.FromResult(new DeviceThumbnail(File.ReadAllBytes(m_ThumbnailPath)));
        }
    }

    /// <summary>
    /// The devices that FindAllAsync found.
    /// </summary>
    public class DeviceInformationCollection : IReadOnlyList<DeviceInformation>
    {
        private readonly List<DeviceInformation> m_Devices;

        internal DeviceInformationCollection(List<DeviceInformation> devices)
        {
            m_Devices = devices;
        }

        public DeviceInformation this[int index] => m_Devices[index];

        public int Count => m_Devices.Count;

        public IEnumerator<DeviceInformation> GetEnumerator() => m_Devices.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => m_Devices.GetEnumerator();
    }

    /// <summary>
    /// The bytes of a device's thumbnail picture.
    /// </summary>
    public class DeviceThumbnail
    {
        private readonly byte[] m_Data;

        internal DeviceThumbnail(byte[] data)
        {
            m_Data = data;
        }

        public ulong Size => (ulong)m_Data.Length;

        /// <summary>
        /// Copies up to count bytes of the picture into the buffer.
        /// </summary>
        public Task<IBuffer> ReadAsync(IBuffer buffer, uint count, InputStreamOptions options)
        {
            var target = (Windows.Storage.Streams.Buffer)buffer;
            int length = (int)Math.Min(Math.Min(count, buffer.Capacity), (uint)m_Data.Length);
            Array.Copy(m_Data, target.Data, length);
            target.Length = (uint)length;
            return Task.FromResult<IBuffer>(target);
        }
    }
}

namespace Windows.Storage
{
    /// <summary>
    /// How StorageFile.OpenAsync opens its file.
    /// </summary>
    public enum FileAccessMode
    {
        ReadWrite
    }

    /// <summary>
    /// A file of the file system.
    /// </summary>
    public class StorageFile
    {
        private readonly string m_Path;

        private StorageFile(string path)
        {
            m_Path = path;
        }

        /// <summary>
        /// Opens a file that already exists, as WinRT does.
        /// </summary>
        public static Task<StorageFile> GetFileFromPathAsync(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException(path);
            }
            return Task.FromResult(new StorageFile(path));
        }

        public Task<IRandomAccessStream> OpenAsync(FileAccessMode mode)
        {
            return Task.FromResult<IRandomAccessStream>(new RandomAccessStream(new FileStream(m_Path, FileMode.Open, FileAccess.ReadWrite)));
        }
    }
}

namespace Windows.Storage.Streams
{
    /// <summary>
    /// How DeviceThumbnail.ReadAsync reads.
    /// </summary>
    public enum InputStreamOptions
    {
        None
    }

    /// <summary>
    /// A block of bytes: its size and how much of it is filled.
    /// </summary>
    public interface IBuffer
    {
        uint Capacity { get; }

        uint Length { get; set; }
    }

    /// <summary>
    /// A buffer over a byte array.
    /// </summary>
    public class Buffer : IBuffer
    {
        public Buffer(uint capacity)
        {
            Data = new byte[capacity];
        }

        internal byte[] Data { get; }

        public uint Capacity => (uint)Data.Length;

        public uint Length { get; set; }
    }

    /// <summary>
    /// An open file that buffers are written to.
    /// </summary>
    public interface IRandomAccessStream : IDisposable
    {
        Task<uint> WriteAsync(IBuffer buffer);
    }

    internal class RandomAccessStream : IRandomAccessStream
    {
        private readonly Stream m_Stream;

        internal RandomAccessStream(Stream stream)
        {
            m_Stream = stream;
        }

        public async Task<uint> WriteAsync(IBuffer buffer)
        {
            await m_Stream.WriteAsync(((Buffer)buffer).Data, 0, (int)buffer.Length);
            return buffer.Length;
        }

        public void Dispose()
        {
            m_Stream.Dispose();
        }
    }
}

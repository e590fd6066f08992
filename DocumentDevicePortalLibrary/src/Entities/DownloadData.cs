using System.Collections.Generic;

namespace DocumentDevicePortalLibrary.Entities
{
    /// <summary>
    /// The documents to download, the local folder they go to and the download type (a
    /// DOWNLOAD_TYPE value of the app).
    /// </summary>
    public class DownloadData
    {
        public string Path { get; set; }

        public List<Child> Data { get; set; }

        public int Type { get; set; }
    }
}

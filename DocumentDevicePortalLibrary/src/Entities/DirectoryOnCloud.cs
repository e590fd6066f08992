using System.Collections.Generic;

namespace DocumentDevicePortalLibrary.Entities
{
    /// <summary>
    /// A folder on a cloud service. CurrentDirectory links to the folder opened inside it, so the
    /// chosen path is a chain that ends where CurrentDirectory is null.
    /// </summary>
    public class DirectoryOnCloud
    {
        #region Constructor

        public DirectoryOnCloud()
        {
            this.ListDirectoryOnCloud = new List<DirectoryOnCloud>();
        }

        #endregion

        #region Property

        public string Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The folder opened inside this one, or null when this is the deepest one.
        /// </summary>
        public DirectoryOnCloud CurrentDirectory { get; set; }

        /// <summary>
        /// Folders listed inside this one.
        /// </summary>
        public List<DirectoryOnCloud> ListDirectoryOnCloud { get; set; }

        #endregion

        #region Method

        /// <summary>
        /// Copies the whole chain below this folder, so relinking the original later leaves the
        /// copy as it was.
        /// </summary>
        public DirectoryOnCloud Clone()
        {
            DirectoryOnCloud clone = new DirectoryOnCloud();
            clone.Id = this.Id;
            clone.Name = this.Name;
            clone.ListDirectoryOnCloud = new List<DirectoryOnCloud>(this.ListDirectoryOnCloud);
            if (this.CurrentDirectory != null)
            {
                clone.CurrentDirectory = this.CurrentDirectory.Clone();
            }
            return clone;
        }

        /// <summary>
        /// Returns the deepest folder of the chain that starts here (this one when nothing is
        /// opened inside it).
        /// </summary>
        public DirectoryOnCloud GetChildDirectoryOnCloud()
        {
            DirectoryOnCloud child = this;
            while (child.CurrentDirectory != null)
            {
                child = child.CurrentDirectory;
            }
            return child;
        }

        #endregion
    }
}

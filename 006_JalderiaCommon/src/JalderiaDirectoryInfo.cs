/*
 * Copies the attributes, local and UTC timestamps, and names of a DirectoryInfo into a
 * serializable struct of public fields, so the values can be serialized and passed on without a
 * live DirectoryInfo.
 */
using System;
using System.IO;

namespace Jalderia.Common
{
    /// <summary>
    /// Represents a directory in machine-independent fashion
    /// </summary>
    [Serializable]
    public struct JalderiaDirectoryInfo
    {
#region Construction
        /// <summary>
        /// Each property is read once here, so later changes to the directory are not reflected,
        /// and a null dirInfo throws on the first read.
        /// </summary>
        public JalderiaDirectoryInfo( DirectoryInfo dirInfo )
        {
            this.attributes = dirInfo.Attributes;
            this.creationTime = dirInfo.CreationTime;
            this.creationTimeUtc = dirInfo.CreationTimeUtc;
            this.fullName = dirInfo.FullName;
            this.lastAccessTime = dirInfo.LastAccessTime;
            this.lastAccessTimeUtc = dirInfo.LastAccessTimeUtc;
            this.lastWriteTime = dirInfo.LastWriteTime;
            this.lastWriteTimeUtc = dirInfo.LastWriteTimeUtc;
            this.name = dirInfo.Name;
        }
#endregion // Construction
#region Data
        public FileAttributes attributes;
        public DateTime creationTime;
        public DateTime creationTimeUtc;
        public string fullName;
        public DateTime lastAccessTime;
        public DateTime lastAccessTimeUtc;
        public DateTime lastWriteTime;
        public DateTime lastWriteTimeUtc;
        public string name;
#endregion // Data
    }
}

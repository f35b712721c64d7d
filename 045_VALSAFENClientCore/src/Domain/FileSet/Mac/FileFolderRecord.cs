namespace VALSAFEN.Client.Core.Domain.FileSet.Mac
{
    public class FileFolderRecord
    {
        /// <summary>
        /// File name, can be with extension
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// Full file path
        /// </summary>
        public string FullPath { get; protected set; }

        /// <summary>
        /// File size in bytes
        /// </summary>
        public long? Size { get; set; }

        /// <summary>
        /// 1 for file, 0 for pure directory and files count for non pure directories
        /// </summary>
        public long? FilesCount { get; set; }

        /// <summary>
        /// Directory of file
        /// </summary>
        public bool IsDirectory { get; protected set; }

        /// <summary>
        /// If false - item is deleted
        /// </summary>
        public bool Exists { get; set; }

        /// <summary>
        /// Name is never set here, so it stays null unless a derived class sets it.
        /// </summary>
        public FileFolderRecord(string fullPath, bool isDirectory)
        {
            FullPath = fullPath;
            IsDirectory = isDirectory;
            // A file counts as one; a directory keeps a null count until someone fills it in.
            if (!IsDirectory)
            {
                FilesCount = 1;
            }
            // New records are taken as present; set Exists to false to mark a deletion.
            Exists = true;
        }
    }
}

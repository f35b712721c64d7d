namespace VALSAFEN.Client.Core.DB.Repositories.Protect.Items
{
    /// <summary>
    /// A path split the way ProtectedFolders and ProtectedFiles store it: the folder with its
    /// trailing separator, and the file name after it.
    /// </summary>
    public class FileAndFolder
    {
        private static readonly char Delimiter = System.IO.Path.DirectorySeparatorChar;

        /// <param name="path">a file path, or a folder path ending in a separator</param>
        /// <param name="withDelimiter">keep the separator at the end of FolderPath</param>
        public FileAndFolder(string path, bool withDelimiter)
        {
            var index = path.LastIndexOf(Delimiter);
            FolderPath = index < 0 ? string.Empty : path.Substring(0, withDelimiter ? index + 1 : index);
            FileName = path.Substring(index + 1);
        }

        public string FolderPath { get; }

        public string FileName { get; }

        /// <summary>
        /// False when the path ends in a separator, so it can only name a folder.
        /// </summary>
        public bool CanBeAFile => FileName.Length > 0;
    }
}

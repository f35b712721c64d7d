namespace DorbeVex.Client.Library.Core.FileTree
{
    /// <summary>
    /// Counts total files and folders in the <see cref="Filetree"/>.
    /// </summary>
    public class FileFolderCounter : IFiletreeVisitor
    {
        public void OnFolder(FiletreeItem folder)
        {
            TotalFoldersCount++;
        }

        public void OnFile(FiletreeItem file)
        {
            TotalFilesCount++;
        }

        /// <summary>
        /// Gets total count of files.
        /// </summary>
        public int TotalFilesCount { get; private set; }

        /// <summary>
        /// Gets total count of folders.
        /// </summary>
        public int TotalFoldersCount { get; private set; }
    }
}

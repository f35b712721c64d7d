using System.IO;

namespace EvriTro.Watchers
{
    /// <summary>
    /// Watches one selected file through its folder, filtered on the file name.
    /// </summary>
    public sealed class FileWatcher : WatcherBase, IFileWatcher
    {
        private FileWatcher(string fullPath)
            : base(fullPath, Path.GetDirectoryName(fullPath), Path.GetFileName(fullPath), false)
        {
        }

        /// <summary>
        /// Null when the file's folder does not exist, as there is nothing to watch then.
        /// </summary>
        public static FileWatcher Create(string fullPath)
        {
            string directory = Path.GetDirectoryName(fullPath);
            return string.IsNullOrEmpty(directory) || !Directory.Exists(directory) ? null : new FileWatcher(fullPath);
        }
    }
}

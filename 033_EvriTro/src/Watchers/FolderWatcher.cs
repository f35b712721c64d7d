using System;
using System.IO;
using EvriTro.Events;

namespace EvriTro.Watchers
{
    /// <summary>
    /// Watches a selected folder with everything under it. A second watcher on the parent
    /// reports renames of the folder itself as OnWatcherFolderRenamed (IsFolder set, paths in the
    /// form of BackupsetItemPath).
    /// </summary>
    public sealed class FolderWatcher : WatcherBase, IFolderWatcher
    {
        private readonly FileSystemWatcher _parentWatcher;

        private FolderWatcher(string backupsetItemPath, string folder)
            : base(backupsetItemPath, folder, "*", true)
        {
            string parent = Path.GetDirectoryName(folder);
            if (string.IsNullOrEmpty(parent))
                return;

            _parentWatcher = new FileSystemWatcher(parent, Path.GetFileName(folder)) { NotifyFilter = NotifyFilters.DirectoryName };
            _parentWatcher.Renamed += (s, e) =>
            {
                string suffix = backupsetItemPath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? Path.DirectorySeparatorChar.ToString() : string.Empty;
                OnWatcherFolderRenamed?.Invoke(this, new WatcherRenameEvent(e.OldFullPath + suffix, e.FullPath + suffix, BackupsetItemPath, true));
            };
            _parentWatcher.EnableRaisingEvents = true;
        }

        public event EventHandler<WatcherRenameEvent> OnWatcherFolderRenamed;

        /// <summary>
        /// Null when the folder does not exist.
        /// </summary>
        public static FolderWatcher Create(string fullPath)
        {
            string folder = fullPath.TrimEnd(Path.DirectorySeparatorChar);
            return Directory.Exists(folder) ? new FolderWatcher(fullPath, folder) : null;
        }

        public override void Dispose()
        {
            if (_parentWatcher != null)
            {
                _parentWatcher.EnableRaisingEvents = false;
                _parentWatcher.Dispose();
            }

            base.Dispose();
        }
    }
}

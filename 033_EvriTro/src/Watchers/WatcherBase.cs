using System;
using System.IO;
using EvriTro.Events;

namespace EvriTro.Watchers
{
    /// <summary>
    /// FileSystemWatcher behind a backup-set item: its Changed, Created and Deleted events come
    /// out as OnChanged/OnCreated, its Renamed as OnRenamed, each naming the watched item.
    /// </summary>
    public abstract class WatcherBase : IWatcher
    {
        private readonly FileSystemWatcher _watcher;

        protected WatcherBase(string backupsetItemPath, string directory, string filter, bool includeSubdirectories)
        {
            BackupsetItemPath = backupsetItemPath;
            _watcher = new FileSystemWatcher(directory, filter)
            {
                IncludeSubdirectories = includeSubdirectories,
                NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite | NotifyFilters.Size
            };
            _watcher.Changed += (s, e) => OnChanged?.Invoke(this, new WatcherEvent(e.FullPath, BackupsetItemPath, false));
            _watcher.Deleted += (s, e) => OnChanged?.Invoke(this, new WatcherEvent(e.FullPath, BackupsetItemPath, false));
            _watcher.Created += (s, e) => OnCreated?.Invoke(this, new WatcherEvent(e.FullPath, BackupsetItemPath, false));
            _watcher.Renamed += (s, e) => OnRenamed?.Invoke(this, new WatcherRenameEvent(e.OldFullPath, e.FullPath, BackupsetItemPath, false));
            _watcher.EnableRaisingEvents = true;
        }

        public string BackupsetItemPath { get; }

        public event EventHandler<WatcherEvent> OnChanged;

        public event EventHandler<WatcherEvent> OnCreated;

        public event EventHandler<WatcherRenameEvent> OnRenamed;

        public virtual void Dispose()
        {
            _watcher.EnableRaisingEvents = false;
            _watcher.Dispose();
        }
    }
}

using System;
using EvriTro.Events;

namespace EvriTro.Watchers
{
    /// <summary>
    /// Watches one backup-set item and reports changes, creations and renames under it.
    /// </summary>
    public interface IWatcher : IDisposable
    {
        string BackupsetItemPath { get; }

        event EventHandler<WatcherEvent> OnChanged;

        event EventHandler<WatcherEvent> OnCreated;

        event EventHandler<WatcherRenameEvent> OnRenamed;
    }

    public interface IFileWatcher : IWatcher
    {
    }

    public interface IFolderWatcher : IWatcher
    {
    }

    public interface IWatcherFactory
    {
        IFileWatcher CreateFileWatcher(string fullPath);

        IFolderWatcher CreateFolderWatcher(string fullPath);
    }
}

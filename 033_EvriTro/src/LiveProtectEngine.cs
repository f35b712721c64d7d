/*
 * Keeps one file or folder watcher for each live-protect path stored for a user, queues the
 * filesystem events those watchers raise, and on each timer tick drains the queue to resolve
 * renames and report activity to the backup runner. The timer drives two callbacks.
 * ReloadBackupset rebuilds _watchers from the repository and reloads _fileset, which OnChanged and
 * OnRenamed use to drop excluded paths. ProcessEvents takes every queued event, writes settled
 * file renames and watched-folder renames back to the repository, and then asks the timer for a
 * forced reload so the watchers follow the new paths. File renames younger than 30 seconds are
 * carried over between ticks in _deferredRenames.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Operations;
using Operations.Logger;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Backup.FileSet;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.SharedContext.Logging;
using EvriTro.Events;
using EvriTro.Watchers;

namespace EvriTro
{
    /// <summary>
    /// Class is responsible for:<br/>
    /// 1) watching for file changes (using watchers, each for each path)<br/>
    /// 2) detecting backupset changes and rebuilding collection of watchers<br/>
    /// 3) detecting renames
    /// </summary>
    public sealed class LiveProtectEngine : Logged, IDisposable
    {
        /// <summary>
        /// A file rename whose Elapsed is not more than this stays deferred. For example, a rename
        /// 10 s old at a tick waits for a later tick, while one 31 s old is written to the
        /// repository.
        /// </summary>
        private static readonly TimeSpan WaitForBackRenamePeriod = TimeSpan.FromSeconds(30);
        private readonly IBackupRunner _backupRunner;
        private readonly IBackupsetRepository _backupsetRepository;
        /// <summary>
        /// Holds renames carried over from the previous ProcessEvents pass. GroupRenamesByFiles
        /// merges them into the next batch, and DetectFileRenames then clears and refills the list.
        /// </summary>
        private readonly List<WatcherRenameEvent> _deferredRenames = new List<WatcherRenameEvent>();

        /// <summary>
        /// A ConcurrentBag does not preserve insertion order, so the rename detectors sort by Id to
        /// decide which event is the latest.
        /// </summary>
        private readonly ConcurrentBag<WatcherEvent> _events = new ConcurrentBag<WatcherEvent>();
        private readonly ILiveProtectEngineTimer _liveProtectEngineTimer;
        private readonly object _lock = new object();
        /// <summary>
        /// This is the base SynchronizationContext, whose Send runs the delegate synchronously on
        /// the calling thread.
        /// </summary>
        private readonly SynchronizationContext _processSynchronizationContext = new SynchronizationContext();
        private readonly string _userName;
        private readonly IWatcherFactory _watcherFactory;
        /// <summary>
        /// File paths are stored as they are and folder paths with a trailing separator. The
        /// comparer is case-insensitive, so paths differing only in case map to one watcher.
        /// </summary>
        private readonly Dictionary<string, IWatcher> _watchers = new Dictionary<string, IWatcher>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// This stays null until the first reload finishes. While it is null, OnChanged and
        /// OnRenamed queue every event without checking exclusions.
        /// </summary>
        private Fileset _fileset;

        public LiveProtectEngine(string userName, IBackupRunner backupRunner, IBackupsetRepository backupsetRepository, ILiveProtectEngineTimer liveProtectEngineSync, IWatcherFactory watcherFactory)
        {
            Guard.AgainstNullOrEmpty(userName, nameof(userName));
            Guard.AgainstNull(backupRunner, nameof(backupRunner));
            Guard.AgainstNull(backupsetRepository, nameof(backupsetRepository));

            _userName = userName;
            _backupRunner = backupRunner;
            _backupsetRepository = backupsetRepository;
            _liveProtectEngineTimer = liveProtectEngineSync;
            _watcherFactory = watcherFactory;

            // The handlers are attached before the first forced reload is requested. That reload
            // is what fills _watchers and _fileset, so until it runs Count is 0.
            _liveProtectEngineTimer.ProcessEvents += ProcessEvents;
            _liveProtectEngineTimer.ReloadBackupset += ReloadBackupset;
            _liveProtectEngineTimer.ForceReloadBackupset();
        }

        /// <summary>
        /// Counts file watchers and folder watchers together.
        /// </summary>
        public int Count => _watchers.Count;

        public void Dispose()
        {
            // The timer is disposed first, then each watcher from a copied array, and finally the
            // dictionary is emptied.
            _liveProtectEngineTimer.Dispose();

            IWatcher[] pathWatchers = _watchers.Values.ToArray();
            foreach (IWatcher watcher in pathWatchers)
                watcher.Dispose();
            _watchers.Clear();
        }

        private void ProcessEvents()
        {
            _processSynchronizationContext.Send(obj =>
            {
                using (Operation op = this.Operation(0, nameof(ProcessEvents), ReportLogModes.Default, LogLevel.All, null,
                                                     !Context.I.LogManager.LogSettings
                                                             .LogEveryLiveProtectIterationEvenIfNoChangesDetected))
                {
                    // This is declared outside the try so the finally block can still force a
                    // reload when a repository update threw after some renames were already
                    // detected.
                    bool forceReload = false;

                    try
                    {
                        List<WatcherEvent> newEvents = new List<WatcherEvent>();
                        // Drains the bag until it is empty. Events added after the drain stay
                        // queued for the next tick.
                        while (_events.TryTake(out WatcherEvent watcherEvent))
                            newEvents.Add(watcherEvent);

                        RenamesDetectorResult renamesDetectorResult = DetectFileRenames(newEvents);
                        // Any completed file rename makes the watcher set stale, because a file
                        // watcher is keyed by the old path.
                        forceReload = renamesDetectorResult.CompletedRenames.Any();
                        if (op.IsDebugEnabled)
                            if (renamesDetectorResult.CompletedRenames.Any() || renamesDetectorResult.HaveBackRenames)
                                op.Debug("CompletedRenames: {0}, HaveBackRenames: {1}",
                                         renamesDetectorResult.CompletedRenames.Count, renamesDetectorResult.HaveBackRenames);
                        foreach (WatcherRenameEvent fileRename in renamesDetectorResult.CompletedRenames)
                        {
                            // A rename is not written to the repository when either its old or new
                            // path fails IsValid (a .tmp file, or a name containing '~'), but it
                            // still triggers the forced reload.
                            if (IsValid(fileRename.OldFullPath) && IsValid(fileRename.FullPath))
                                _backupsetRepository.Update(fileRename.OldFullPath, fileRename.FullPath);
                        }

                        // Folder renames are detected from the same drained batch, independently
                        // of the file rename result.
                        IReadOnlyCollection<WatcherRenameEvent> folderRenamesDetected = DetectWatchedFolderRenames(newEvents);
                        if (op.IsDebugEnabled && folderRenamesDetected.Any())
                            op.Debug("Watched folders renames: {0}", folderRenamesDetected.Count);
                        forceReload = forceReload || folderRenamesDetected.Any();
                        foreach (WatcherRenameEvent watcherRenameEvent in folderRenamesDetected)
                            _backupsetRepository.Update(watcherRenameEvent.OldFullPath, watcherRenameEvent.FullPath);

                        // Any drained event at all makes this true, because HaveChanges only
                        // checks Any. A tick with an empty batch can still be true when a deferred
                        // rename turned out to be a back-rename.
                        bool processed = renamesDetectorResult.HaveBackRenames || forceReload ||
                                         HaveChanges(newEvents);
                        _backupRunner.TickProcessResult(processed);
                    }
                    catch (Exception exception)
                    {
                        // The exception is logged and swallowed, so the tick ends normally and
                        // TickProcessResult is skipped for this pass.
                        Log.Error(exception);
                    }
                    finally
                    {
                        if (forceReload)
                            _liveProtectEngineTimer.ForceReloadBackupset();
                    }
                }
            }, null);
        }

        /// <summary>
        /// Checks a snapshot of the queue without removing anything. It returns true while any
        /// event is waiting for the next ProcessEvents drain.
        /// </summary>
        public bool HaveChanges()
        {
            bool result = false;
            _processSynchronizationContext.Send(_ =>
            {
                result = HaveChanges(_events.ToArray());
            }, null);
            return result;
        }

        /// <summary>
        /// Only the presence of events counts; their kind and paths are not inspected.
        /// </summary>
        private bool HaveChanges(IReadOnlyCollection<WatcherEvent> events)
        {
            return events.Any();
        }

        private void ReloadBackupset()
        {
            // _lock keeps two ReloadBackupset calls from overlapping. ProcessEvents does not take
            // this lock.
            lock (_lock)
            {
                _processSynchronizationContext.Send(obj =>
                {
                    using (this.Operation(0, nameof(ReloadBackupset), ReportLogModes.Default, LogLevel.All, null, false))
                    {
                        // Folder keys get a trailing separator so that they never collide with a
                        // file key of the same name in the shared _watchers dictionary.
                        // The live-protect selection is stored under 045's option names:
                        // IsLiveProtect marks it and IsFolder its folders.
                        string[] folders = _backupsetRepository
                                           .GetPaths(_userName, BackupOption.IsLiveProtect | BackupOption.IsFolder)
                                           .Select(item => item.AppendDirectorySeparator())
                                           .ToArray();
                        // Folders are reconciled first, then files. Each pass adds new watchers
                        // before disposing the ones no longer listed.
                        WatchFolders(folders);

                        // File keys get no trailing separator, which keeps them distinct from the
                        // folder keys above.
                        string[] files = _backupsetRepository
                                         .GetPaths(_userName, BackupOption.IsLiveProtect,
                                                   BackupOption.IsFolder)
                                         .ToArray();

                        WatchFiles(files);

                        // _fileset is replaced only after both watcher passes, so exclusion checks
                        // use the previous fileset until this line runs.
                        _backupsetRepository.LoadUnits(_userName, BackupOption.IsLiveProtect, out _fileset);
                    }
                }, null);
            }
        }

        /// <summary>
        /// Adds a watcher for each listed folder, then removes each folder watcher whose
        /// BackupsetItemPath is no longer in the list. A folder that is still listed keeps its
        /// existing watcher.
        /// </summary>
        private void WatchFolders(IReadOnlyCollection<string> folders)
        {
            Guard.AgainstNull(folders, nameof(folders));

            // Null and empty entries are skipped.
            foreach (string folder in folders.Where(item => !String.IsNullOrEmpty(item))) WatchFolder(folder);

            string[] foldersToRemove = _watchers.Values.OfType<IFolderWatcher>()
                                                .Where(item => !folders.Contains(item.BackupsetItemPath))
                                                .Select(item => item.BackupsetItemPath)
                                                .ToArray();

            foreach (string folderPath in foldersToRemove) UnWatchFolder(folderPath);
        }

        private void WatchFolder(string folderPath)
        {
            Guard.AgainstNull(folderPath, nameof(folderPath));

            // An existing key means the watcher is kept, so repeated reloads do not recreate
            // watchers.
            if (!_watchers.TryGetValue(folderPath, out _))
            {
                IFolderWatcher folderWatcher = null;

                // A factory exception is logged and treated like a null result. The folder stays
                // unwatched and is tried again on the next reload, because nothing was added under
                // its key.
                try
                {
                    folderWatcher = _watcherFactory.CreateFolderWatcher(folderPath);
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }

                if (folderWatcher == null)
                {
                    Operation.Current?.Debug("Cannot watch for folder \"{0}\"", folderPath);
                    return;
                }

                Operation.Current?.Debug("Watching for folder \"{0}\"", folderPath);
                // The watcher is added to the dictionary before its events are subscribed.
                _watchers.Add(folderPath, folderWatcher);
                SubscribeWatcher(folderWatcher);
            }
        }

        private void UnWatchFolder(string folderPath)
        {
            Guard.AgainstNull(folderPath, nameof(folderPath));

            if (_watchers.TryGetValue(folderPath, out IWatcher watcher))
            {
                Operation.Current?.Debug("Stop watching for folder \"{0}\"", folderPath);
                // The key is removed before the watcher is disposed.
                _watchers.Remove(folderPath);
                watcher.Dispose();
            }
        }

        /// <summary>
        /// Groups renames of watched folders by WatchedPath in Id order and looks only at the last
        /// one in each group. When that final name differs from the watched path (compared
        /// case-insensitively), it returns that rename plus a made-up rename for every watcher key
        /// under the old folder. For example, with "C:\Data\" renamed to "C:\Data2", the key
        /// "C:\Data\a.txt" becomes "C:\Data2\a.txt" and the folder's own key "C:\Data\" becomes
        /// "C:\Data2\".
        /// </summary>
        private IReadOnlyCollection<WatcherRenameEvent> DetectWatchedFolderRenames(
            IReadOnlyCollection<WatcherEvent> events)
        {
            List<WatcherRenameEvent> folderRenames = new List<WatcherRenameEvent>();

            WatcherRenameEvent[] allRenames = events.OfType<WatcherRenameEvent>()
                                                    .Where(item => item.IsFolder)
                                                    .OrderBy(item => item.Id)
                                                    .ToArray();

            Dictionary<string, List<WatcherRenameEvent>> query2 =
                new Dictionary<string, List<WatcherRenameEvent>>();

            foreach (WatcherRenameEvent watcherRenameEvent in allRenames)
            {
                if (!query2.TryGetValue(watcherRenameEvent.WatchedPath, out List<WatcherRenameEvent> value))
                {
                    value = new List<WatcherRenameEvent>();
                    query2[watcherRenameEvent.WatchedPath] = value;
                }

                value.Add(watcherRenameEvent);
            }

            foreach (KeyValuePair<string, List<WatcherRenameEvent>> pair in query2)
            {
                WatcherRenameEvent lastFolderRename = pair.Value.Last();
                if (!lastFolderRename.FullPath.Equals(pair.Key, StringComparison.OrdinalIgnoreCase))
                {
                    folderRenames.Add(lastFolderRename);

                    // Any trailing separator is trimmed and exactly one backslash appended, so
                    // "C:\Data" and "C:\Data\" both become "C:\Data\". The trailing separator
                    // stops "C:\Data\" from matching keys under "C:\Database".
                    string watchedPathPart = lastFolderRename.WatchedPath.TrimEnd(Path.DirectorySeparatorChar) + "\\";
                    string newFolderPathPart = lastFolderRename.FullPath.TrimEnd(Path.DirectorySeparatorChar) + "\\";

                    IEnumerable<string> watchersPathsToCorrect = _watchers.Keys
                                                                          .Where(item =>
                                                                                     item.StartsWith(
                                                                                         watchedPathPart,
                                                                                         StringComparison
                                                                                             .OrdinalIgnoreCase));

                    foreach (string watcherWatchedPath in watchersPathsToCorrect)
                    {
                        string directoryPath = watcherWatchedPath.Replace(watchedPathPart, newFolderPathPart,
                                                                          StringComparison.OrdinalIgnoreCase);

                        // Whether an entry is a folder is decided by the watcher's concrete type,
                        // not by the interface it was stored under.
                        bool isFolder = _watchers[watcherWatchedPath] is FolderWatcher;

                        // The made-up event uses the watcher key as both the old path and the
                        // watched path, and the rewritten key as the new path.
                        folderRenames.Add(new WatcherRenameEvent(watcherWatchedPath, directoryPath,
                                                                 watcherWatchedPath, isFolder));
                    }
                }
            }

            return folderRenames;
        }

        /// <summary>
        /// For each file, only the last rename counts. If it ends back at the watched path it is a
        /// back-rename: nothing is written, the flag is set, and the deferred entry disappears.
        /// Otherwise it is completed once older than 30 s, or deferred again. For example,
        /// a.txt→b.txt at 0 s is deferred at a 5 s tick; then b.txt→a.txt at 12 s groups last with
        /// FullPath equal to the watched path, so both renames are dropped.
        /// </summary>
        private RenamesDetectorResult DetectFileRenames(IReadOnlyCollection<WatcherEvent> events)
        {
            List<WatcherRenameEvent> fileRenames = new List<WatcherRenameEvent>();
            Dictionary<string, List<WatcherRenameEvent>> renames = GroupRenamesByFiles(events);

            // This must come after GroupRenamesByFiles, which reads the old deferred list before
            // it is cleared here.
            _deferredRenames.Clear();
            bool haveBackRenames = false;
            foreach (KeyValuePair<string, List<WatcherRenameEvent>> rename in renames)
            {
                WatcherRenameEvent lastRename = rename.Value.Last();
                if (lastRename.WatchedPath.Equals(lastRename.FullPath, StringComparison.OrdinalIgnoreCase))
                {
                    haveBackRenames = true;
                    continue;
                }

                if (lastRename.Elapsed > WaitForBackRenamePeriod)
                    fileRenames.Add(lastRename);
                else
                    _deferredRenames.Add(lastRename);
            }

            return new RenamesDetectorResult(fileRenames, haveBackRenames);
        }

        private Dictionary<string, List<WatcherRenameEvent>> GroupRenamesByFiles(
            IReadOnlyCollection<WatcherEvent> events)
        {
            // Deferred renames are merged unfiltered. New renames are kept only if they are not
            // folder renames and their WatchedPath maps to a concrete FileWatcher, so file renames
            // raised by folder watchers never reach file rename detection.
            WatcherRenameEvent[] watcherRenameEvents = _deferredRenames.Union(events.OfType<WatcherRenameEvent>()
                                                                                    .Where(item =>
                                                                                    {
                                                                                        if (item.IsFolder)
                                                                                            return false;
                                                                                        return _watchers.TryGetValue(
                                                                                                    item.WatchedPath,
                                                                                                    out IWatcher
                                                                                                        watcher) &&
                                                                                               watcher is
                                                                                                   FileWatcher;
                                                                                    }))
                                                       .OrderBy(item => item.Id)
                                                       .ToArray();

            Dictionary<string, List<WatcherRenameEvent>> dictionary =
                new Dictionary<string, List<WatcherRenameEvent>>();

            foreach (WatcherRenameEvent watcherEvent in watcherRenameEvents)
            {
                if (!dictionary.TryGetValue(watcherEvent.WatchedPath, out List<WatcherRenameEvent> value))
                {
                    value = new List<WatcherRenameEvent>();
                    dictionary[watcherEvent.WatchedPath] = value;
                }

                value.Add(watcherEvent);
            }

            return dictionary;
        }

        /// <summary>
        /// Mirrors WatchFolders for file paths: it adds missing file watchers, then disposes file
        /// watchers whose BackupsetItemPath is no longer listed.
        /// </summary>
        private void WatchFiles(IReadOnlyCollection<string> files)
        {
            foreach (string file in files.Where(item => !item.IsNullOrEmpty())) WatchFile(file);

            string[] filesToRemove = _watchers.Values.OfType<IFileWatcher>()
                                              .Where(item => !files.Contains(item.BackupsetItemPath))
                                              .Select(item => item.BackupsetItemPath)
                                              .ToArray();

            foreach (string filePath in filesToRemove) UnWatchFile(filePath);
        }

        private void WatchFile(string filePath)
        {
            Guard.AgainstNull(filePath, nameof(filePath));

            // An existing key leaves the current watcher in place.
            if (!_watchers.TryGetValue(filePath, out _))
            {
                IFileWatcher fileWatcher = null;
                try
                {
                    // A factory exception or a null result leaves the file unwatched until a later
                    // reload tries again.
                    fileWatcher = _watcherFactory.CreateFileWatcher(filePath);
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }

                if (fileWatcher == null)
                {
                    Operation.Current?.Debug("Cannot watch for file \"{0}\"", filePath);
                    return;
                }

                Operation.Current?.Debug("Watching for file \"{0}\"", filePath);
                _watchers.Add(filePath, fileWatcher);
                SubscribeWatcher(fileWatcher);
            }
        }

        private void UnWatchFile(string filePath)
        {
            Guard.AgainstNull(filePath, nameof(filePath));

            if (_watchers.TryGetValue(filePath, out IWatcher watcher))
            {
                Operation.Current?.Debug("Stop watching for file \"{0}\"", filePath);
                _watchers.Remove(filePath);
                watcher.Dispose();
            }
        }

        /// <summary>
        /// Created events are queued without the exclusion check that OnChanged and OnRenamed
        /// apply.
        /// </summary>
        private void OnCreated(object sender, WatcherEvent watcherEvent)
        {
            RegisterFileSystemEvent(watcherEvent);
        }

        private void SubscribeWatcher(IWatcher watcher)
        {
            watcher.OnChanged += OnChanged;
            watcher.OnCreated += OnCreated;
            watcher.OnRenamed += OnRenamed;
            // Only a concrete FolderWatcher gets the subscription that reports a rename of the
            // watched folder itself.
            if (watcher is FolderWatcher folderWatcher)
                folderWatcher.OnWatcherFolderRenamed += OnWatchedFolderRenamed;
        }

        private void OnWatchedFolderRenamed(object sender, WatcherRenameEvent watcherRenameEvent)
        {
            RegisterFileSystemEvent(watcherRenameEvent);
        }

        private void RegisterFileSystemEvent(WatcherEvent watcherEvent)
        {
            _events.Add(watcherEvent);
            // The event is queued first. Per-event debug logging is controlled by a log setting.
            if (Context.I.LogManager.LogSettings.LogEveryLiveProtectFileSystemEvent) Log.Debug(watcherEvent);
        }

        private void OnRenamed(object sender, WatcherRenameEvent watcherRenameEvent)
        {
            // Exclusion is checked on the directory of the new path, not on the file itself. Once
            // _fileset is loaded, a path with no directory part (a root) gets a null dirPath and
            // is ignored.
            string dirPath =
                Path.GetDirectoryName(watcherRenameEvent.FullPath);
            if (_fileset == null || dirPath != null && !_fileset.IsPathExcluded(dirPath) && !_fileset.Excludes(dirPath))
            {
                RegisterFileSystemEvent(watcherRenameEvent);
                return;
            }

            if (Context.I.LogManager.LogSettings.LogLiveProtectIgnoredEvents)
                Log.Debug("Ignore {0} due to exclusions", watcherRenameEvent);
        }

        private void OnChanged(object sender, WatcherEvent watcherEvent)
        {
            // Unlike OnRenamed, this checks the changed path itself against both exclusion tests.
            if (_fileset == null || !_fileset.IsPathExcluded(watcherEvent.FullPath) &&
                !_fileset.Excludes(watcherEvent.FullPath))
            {
                RegisterFileSystemEvent(watcherEvent);
                return;
            }

            if (Context.I.LogManager.LogSettings.LogLiveProtectIgnoredEvents)
                Log.Debug("Ignore {0} due to exclusions", watcherEvent);
        }

        /// <summary>
        /// Returns false when the extension is exactly ".tmp", when the name contains '~' (for
        /// example "~$report.docx"), or when the FileInfo constructor throws for the path.
        /// </summary>
        private bool IsValid(string file)
        {
            try
            {
                FileInfo f = new FileInfo(file);
                if (f.Extension == ".tmp" || f.Name.IndexOf('~') >= 0) return false;
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks both forms of key, the bare path used for files and the trailing-separator path
        /// used for folders. The dictionary's comparer makes the check case-insensitive.
        /// </summary>
        public bool IsWatching(string path)
        {
            Guard.AgainstNullOrEmpty(path, nameof(path));
            return _watchers.ContainsKey(path) || _watchers.ContainsKey(path.AppendDirectorySeparator());
        }

        /// <summary>
        /// Carries the renames to write to the repository and whether any file ended back at its
        /// watched path.
        /// </summary>
        public struct RenamesDetectorResult
        {
            public RenamesDetectorResult(IReadOnlyCollection<WatcherRenameEvent> completedRenames, bool haveBackRenames)
            {
                CompletedRenames = completedRenames;
                HaveBackRenames = haveBackRenames;
            }

            public IReadOnlyCollection<WatcherRenameEvent> CompletedRenames { get; }

            public bool HaveBackRenames { get; }
        }
    }
}

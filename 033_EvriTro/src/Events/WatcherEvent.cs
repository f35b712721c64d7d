using System;
using System.Diagnostics;
using System.Threading;

namespace EvriTro.Events
{
    /// <summary>
    /// A file-system change seen by a watcher: the path that changed and the backup-set item
    /// (WatchedPath) whose watcher saw it. Id gives the arrival order; Elapsed the time since.
    /// </summary>
    public class WatcherEvent
    {
        private static long _lastId;
        private readonly Stopwatch _age = Stopwatch.StartNew();

        public WatcherEvent(string fullPath, string watchedPath, bool isFolder)
        {
            Id = Interlocked.Increment(ref _lastId);
            FullPath = fullPath;
            WatchedPath = watchedPath;
            IsFolder = isFolder;
        }

        public long Id { get; }

        public string FullPath { get; }

        public string WatchedPath { get; }

        /// <summary>
        /// True when the event is about the watched folder itself.
        /// </summary>
        public bool IsFolder { get; }

        public TimeSpan Elapsed => _age.Elapsed;

        public override string ToString()
        {
            return $"{GetType().Name} #{Id} \"{FullPath}\" (watched \"{WatchedPath}\")";
        }
    }
}

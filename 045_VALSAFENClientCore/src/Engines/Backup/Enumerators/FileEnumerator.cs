using System;
using System.Collections.Generic;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Tools;
using VALSAFEN.Client.Core.Events.EventBus;

namespace VALSAFEN.Client.Core.Engines.Backup.Enumerators
{
    /// <summary>
    /// Walks the backup set units (a folder yields its files, a file itself) and hands out the files
    /// the filter lets through in batches. Reparse points are not walked: they are gathered in
    /// ReparsePoints for the caller's ReparsePointEnumerator. CalculateTotal walks the same units
    /// again to count them, on its own, so it can run beside NextFiles.
    /// </summary>
    public class FileEnumerator : IFileEnumerator
    {
        private readonly IEnumerable<DataUnit> _units;
        private readonly IBackupsetFilter _filter;

        public FileEnumerator(IEnumerable<DataUnit> units, IBackupsetFilter filter, IEventBus bus)
        {
            _units = units;
            _filter = filter;
        }

        /// <summary>
        /// Reparse points met by NextFiles; complete once its batches have all been read.
        /// </summary>
        public List<DataUnit> ReparsePoints { get; } = new List<DataUnit>();

        public long TotalCount { get; private set; }

        public long TotalFailedCount { get; private set; }

        public long TotalSize { get; private set; }

        /// <summary>
        /// A batch is handed out when it holds batchCountThreshold files, or largeFilesPerBatchThreshold
        /// files of largeFileThreshold bytes or more; the rest goes out at the end.
        /// </summary>
        public IEnumerable<IReadOnlyCollection<DataUnit>> NextFiles(int batchCountThreshold, long largeFileThreshold,
            int largeFilesPerBatchThreshold, VssSnapshot vss, IFileErrorHandler errorHandler)
        {
            var batch = new List<DataUnit>();
            var largeFiles = 0;

            foreach (var file in Files(errorHandler, null))
            {
                if (file.IsReparsePoint)
                {
                    ReparsePoints.Add(file);
                    continue;
                }

                batch.Add(file);
                if (file.Size >= largeFileThreshold)
                {
                    largeFiles++;
                }

                if (batch.Count >= batchCountThreshold || largeFiles >= largeFilesPerBatchThreshold)
                {
                    yield return batch;
                    batch = new List<DataUnit>();
                    largeFiles = 0;
                }
            }

            if (batch.Count > 0)
            {
                yield return batch;
            }
        }

        /// <summary>
        /// Counts the files and their size that NextFiles hands out; paths that cannot be read are
        /// counted as failed and passed to the error handler.
        /// </summary>
        public void CalculateTotal(IFileErrorHandler errorHandler)
        {
            foreach (var file in Files(errorHandler, () => TotalFailedCount++))
            {
                if (file.IsReparsePoint)
                {
                    continue;
                }

                TotalCount++;
                TotalSize += file.Size;
            }
        }

        private IEnumerable<DataUnit> Files(IFileErrorHandler errorHandler, Action onFailed)
        {
            void Failed(string path, Exception e)
            {
                onFailed?.Invoke();
                errorHandler?.OnFailed(path, e);
            }

            foreach (var unit in _units)
            {
                var files = unit.IsContainer ? unit.Enumerate(Failed) : new[] { unit };
                foreach (var file in files)
                {
                    if (_filter == null || _filter.CanBackupUnit(file))
                    {
                        yield return file;
                    }
                }
            }
        }
    }
}

/*
 * FileEntry whose content is read from a temporary snapshot copy and not from the original file.
 * PhysicalPath points to the snapshot, while Path, Length and Attributes come from the original
 * entry and the modification time from the snapshot. Instances are made by
 * CreateSnapshotFileEntry, which checks disk space first. Disposing or finalizing deletes the
 * snapshot file, so the entry must stay alive while its snapshot is read.
 */
using System.IO;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.SnapshotCreation;
using VALSAFEN.SharedEverywhere;
using Context = System.Context;

namespace VALSAFEN.Client.Core.Engine
{
    using System;
    using System.Reflection;
    using Operations.Logger;

    public sealed class SnapshotFileEntry : FileEntry, IDisposable
    {
        private static readonly ILog log = Context.I.LogManager.GetLog(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly string _snapshotFullPath;
        private bool disposed;

        private SnapshotFileEntry(FileEntry entry, string snapshotFullPath, DateTime snapshotModificationTime)
            : base(entry.Path, entry.Length, snapshotModificationTime, entry.Attributes)
        {
            _snapshotFullPath = snapshotFullPath;
        }

        /// <summary>
        /// Lack of space throws NotEnoughSpaceException before any snapshot is tried. Any failure
        /// in creating the snapshot or reading its time is logged and rethrown as
        /// SnapshotCreationException with the cause inside.
        /// </summary>
        public static SnapshotFileEntry CreateSnapshotFileEntry(FileEntry baseEntry, string snapshotFolder,
                                                                ISnapshotCreator snapshotCreator)
        {
            SnapshotFileEntry snapshotFileEntry = null;
            if (!SnapshotUtils.HasEnoughDiskSpace(snapshotFolder, baseEntry.Length))
            {
                string message = string.Format("There is not enough disk space to create snapshot for file {0}; size {1}.",
                    baseEntry.Path, baseEntry.Length.ToSizeString());
                log.Error(message);
                throw new NotEnoughSpaceException(message, baseEntry.Path, baseEntry.Length);
            }

            try
            {
                string snapshotPath = snapshotCreator.CreateSnapshot(baseEntry.Path, snapshotFolder);
                // The time comes from the snapshot file, so it can differ from the original file's
                // last write time.
                DateTime snapshotModificationTime = File.GetLastWriteTimeUtc(snapshotPath);
                snapshotFileEntry = new SnapshotFileEntry(baseEntry, snapshotPath, snapshotModificationTime);
            }
            catch (Exception e)
            {
                log.Error(e, "Could not create snapthot for file {0}.", baseEntry.Path);
                throw new SnapshotCreationException(string.Format("Could not create snapthot for file {0}.", baseEntry.Path), e);
            }

            return snapshotFileEntry;
        }

        public override string PhysicalPath
        {
            get { return _snapshotFullPath; }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            // The flag makes a second Dispose, or the finalizer after Dispose, do nothing.
            if (disposed) return;

            try
            {
                // A failed delete is only logged, so neither Dispose nor the finalizer throws from
                // here, and the flag is still set, so the delete isn't tried again.
                File.Delete(_snapshotFullPath);
            }
            catch (Exception e)
            {
                log.Error(e, "Cannot delete shanshot file {0}.", _snapshotFullPath);
            }
            // Once cleanup has run, the finalizer is suppressed so the delete isn't repeated
            // during garbage collection.
            GC.SuppressFinalize(this);
            disposed = true;
        }

        ~SnapshotFileEntry()
        {
            Dispose(false);
        }

    }
}

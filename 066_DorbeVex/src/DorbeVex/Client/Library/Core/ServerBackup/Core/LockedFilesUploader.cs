/*
 * Collects files that could not be uploaded because they were locked, then re-uploads them from a
 * Volume Shadow Copy snapshot in batches limited by size and count. Callers add files through
 * Equeue into a static queue. UploadLockedFiles takes a de-duplicated copy of that queue and
 * groups the units into batches. For each batch, UploadBatch snapshots the batch's paths, passes
 * each unit through Location and hands the result to DoUpload, which retries units the destination
 * reports as not properly uploaded. While a batch uploads, the snapshot sits in an instance field
 * so GetStream can open a file's content from it by path.
 */
using VALSAFEN.Client.Core.Engines.Domain;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Alphaleonis.Win32.Vss;

using DorbeVex.Common;
using DorbeVex.Common.Logging;
using DorbeVex.Client.Library.Core.Backup;
using DorbeVex.Client.Library.Core.ServerBackup.FilesBackup;
using DorbeVex.Client.Library.Core.ShadowCopy.DorbeVex.Client.Library.Core.ShadowCopy;
using DorbeVex.Client.Library.Exceptions;
using DorbeVex.ObraLio.Contracts;
using DorbeVex.ObraLio.FileFolder;
using System.IO;
using VALSAFEN.Client.Core.Engines.Backup;
using Operations.Logger;

namespace DorbeVex.Client.Library.Core.ServerBackup.Core
{
    /// <summary>
    /// Provides a static API to re-upload files that were locked (i.e. open for writing) and therefore
    /// failed to be uploaded.
    /// </summary>
    public class LockedFilesUploader
    {
	    private static readonly ILog Log = LogManager.GetLog( System.Reflection.MethodBase.GetCurrentMethod().DeclaringType );

        /// <summary>
        /// Byte threshold on the summed unit sizes of one batch; reaching it sends the batch before
        /// the next unit is added.
        /// </summary>
        private const long BatchSize = 10485760L;

        /// <summary>
        /// Item-count threshold; because the check uses batch.Count + 1, a batch holds at most 1999
        /// units.
        /// </summary>
        private const int BatchCount = 2000;

        /// <summary>
        /// True only while UploadLockedFilesCore walks the queued units; a finally block resets it
        /// even when an exception escapes.
        /// </summary>
        public static bool IsRunning;

        private static readonly Lazy<LockedFilesUploader> instance = new Lazy<LockedFilesUploader>();

        /// <summary>
        /// Static queue shared by all callers; UploadLockedFiles reads it without taking items out,
        /// so entries stay until Clear swaps in a new collection.
        /// </summary>
        private static BlockingCollection<BackupsetFile> file = new BlockingCollection<BackupsetFile>();

        /// <summary>
        /// Snapshot for the batch currently being uploaded; it is non-null only from its creation
        /// in UploadBatch until that method's finally block, and that is the only time GetStream
        /// works.
        /// </summary>
        private BatchFileVssStream lockedFilesVssStream;

        public static void Equeue(BackupsetFile backupsetFile)
        {
            instance.Value.AddToFileQueue(backupsetFile);
        }

        private void EmptyFileQueue()
        {
            // Replaces the collection rather than draining it, so a reference taken earlier still
            // holds the old items.
            file = new BlockingCollection<BackupsetFile>();
        }

        private void AddToFileQueue(BackupsetFile f)
        {
            file.Add(f);
        }

        /// <summary>
        /// Takes all previously failed locked files and re-tries uploading them.
        /// </summary>
        public static void UploadLockedFiles(IBackupSession ses, IDestination cloud, bool willExceed, CancellationToken token)
        {
            instance.Value.UploadLockedFilesCore(ses, cloud, willExceed, token);
        }

        private void UploadLockedFilesCore(IBackupSession session, IDestination cloud, bool willExceed, CancellationToken token)
        {
            // An empty queue returns before the network-service logout and before IsRunning is
            // set.
            if (file.Count == 0) return;

            if (session.IsAsNetworkService()) session.LogoutNetworkService();

            long currentBatchSize = 0L;
            // Duplicate paths collapse to one unit, so a file enqueued several times is uploaded
            // once; the list is a copy, so Equeue calls made during the run don't affect it.
            var unitsToUpload = file.Distinct(new DataUnitPathComparer()).Cast<DataUnit>().ToList();

            try
            {
                IsRunning = true;
                using (var files = session.Fingerprints.OpenReader())
                {
                    var resolver = new FingerprintResolver(new Sha256HashCalculator(), files);
                    var batch = new List<DataUnit>();
                    while (unitsToUpload.Count > 0 && !session.IsCanceled)
                    {
                        var unit = unitsToUpload.First();
                        // With willExceed set, the first unit that would push the account past its
                        // limit ends the run: units already batched are still uploaded, this unit
                        // is marked as a failed transfer, and the exception skips all remaining
                        // units.
                        if (willExceed && session.Exceeds(currentBatchSize + unit.Size))
                        {
                            UploadBatch(session, cloud, batch, resolver);
                            session.Bus.Event<DorbeVex.Common.Events.FileFolder.FileStatusChanged>().Raise(unit.Path(), FileStatus.FailedFileTransfer);
                            throw AccountSpaceExceededException.New(session.Account.AccountSize, session.ProcessedSize, unit.Size);
                        }
                        // Example: with 10,000,000 bytes batched and a 600,000-byte unit, the sum
                        // 10,600,000 reaches BatchSize, so the batch is sent and the unit starts a
                        // new one; an empty batch is not sent, so a single unit larger than
                        // BatchSize forms its own batch.
                        if (currentBatchSize + unit.Size >= BatchSize || batch.Count + 1 >= BatchCount)
                        {
                            if (CollectionExtensions.HasItems<DataUnit>(batch))
                            {
                                UploadBatch(session, cloud, batch, resolver);
                                batch.Clear();
                                currentBatchSize = 0L;
                            }
                        }
                        unit.Fingerprint = null;
                        batch.Add(unit);
                        currentBatchSize += unit.Size;
                        // Units are consumed from the front, so the loop ends when the list is
                        // empty or the session is canceled; in both cases the units already
                        // batched are sent below.
                        unitsToUpload.RemoveAt(0);
                    }
                    // Sends the last partial batch, which the size and count checks did not flush.
                    UploadBatch(session, cloud, batch, resolver);
                }
            }
            finally
            {
                IsRunning = false;
            }
        }

        private void UploadBatch(IBackupSession session, IDestination cloud, List<DataUnit> batch, IFingerprintResolver resolver)
        {
            var pathToUpload = batch.Select(x => x.Path());
            var unitsToUpload = batch.ToList();

            try
            {
                // The snapshot is built from this batch's paths and published through the field
                // for GetStream.
                lockedFilesVssStream = new BatchFileVssStream(pathToUpload);
                // Each unit is replaced by what Location returns: the cache's entry for it, or the
                // unit itself when the cache yields none.
                var fingerprintedUnits = unitsToUpload.Select(@in => Location(@in, session.Cache)).ToList();
                DoUpload(session, fingerprintedUnits, cloud, resolver);
            }
            catch (LowBandwidthConnectionException)
            {
                // A low-bandwidth failure aborts the whole run instead of being recorded per file.
                throw;
            }
            catch (Exception exception)
            {
                // Any other failure, including a snapshot error, raises FileFailed for every unit
                // in the batch and is swallowed, so the next batch still runs.
                foreach (var u in batch)
                {
                    session.Bus.Event<DorbeVex.Common.Events.FileFolder.FileFailed>().Raise(new DorbeVex.Common.Events.FileFolder.FileFailedArgs(u.Path(), u.Size, u.ModificationTime, exception.Message));
                }
            }
            finally
            {
                // Nulling the field after disposal ends the period in which GetStream can open
                // streams.
                if (lockedFilesVssStream != null)
                {
                    lockedFilesVssStream.Dispose();
                    lockedFilesVssStream = null;
                }
            }
        }

        private void DoUpload(IBackupSession session, IList<DataUnit> units, IDestination cloud, IFingerprintResolver resolver)
        {
            // The end-time check runs once per batch, before the first attempt; retries inside the
            // loop don't repeat it.
            if (session.IsEndTimeReached(DateTime.Now)) throw new EndTimeReachedException();
            List<DataUnit> reuploadUnits = null;
            do
            {
                try
                {
                    // The first pass sends all units; later passes send only the units relocated
                    // after the previous NotProperlyUploadedException.
                    cloud.BatchUpload(reuploadUnits ?? units, null);
                    reuploadUnits = null;
                }
                catch (LowBandwidthConnectionException)
                {
                    throw;
                }
                catch (NotProperlyUploadedException exception)
                {
                    // Failed units are rebuilt and retried; an empty result is still non-null, so
                    // another upload call is made with no units.
                    reuploadUnits = RelocateReuploadUnits(exception.FailedUnits, session.Cache, resolver);
                }
                catch (Exception exception)
                {
                    // Other errors end the retry loop and report every unit of the original list
                    // as failed, even when only a retry subset was being sent.
                    reuploadUnits = null;
                    Log.Error(exception, string.Format("DoUpload Exception(LockedFilesUploader)"));
                    session.Bus.Event<DorbeVex.Common.Events.Notifications.Error>().Raise(exception.FriendlyMessage());
                    foreach (var unit in units)
                    {
                        session.Bus.Event<DorbeVex.Common.Events.FileFolder.FileFailed>().Raise(new DorbeVex.Common.Events.FileFolder.FileFailedArgs(unit.Path(), unit.Size, unit.ModificationTime, exception.Message));
                    }
                }
            } while (reuploadUnits != null && !session.IsCanceled);
        }

        private List<DataUnit> RelocateReuploadUnits(IEnumerable<DataUnit> units, ICache cache, IFingerprintResolver resolver)
        {
            var result = new List<DataUnit>();
            foreach (var u in units)
            {
                Log.Info("RelocateReuploadUnits: {0}", new object[] { u.Path() });
                // A new BackupsetFile keeps the original backup options plus IsReupload, so
                // Location removes its cache entry before creating a new one.
                var refreshU = new BackupsetFile(u.Path())
                {
                    BackupOption = u.BackupOption | BackupOption.IsReupload
                };
                // Mapped units keep their local and remote roots, so the rebuilt unit carries the
                // same mapping as the failed one.
                if (u.IsMapped)
                {
                    refreshU.MapTo(u.MappedLocalRoot, u.MappedRemoteRoot);
                }

                try
                {
                    result.Add(Location(refreshU, cache));
                }
                catch (LockedFileAppeared exception)
                {
                    Log.Info(string.Format("RelocateReuploadUnits: {0}.Message", exception.Message), new object[0]);
                }
            }
            return result;
        }

        private DataUnit Location(DataUnit u, ICache cache)
        {
            // Image-stream units bypass the cache and pass through unchanged.
            if (u.BackupOption.Has(BackupOption.IsImagestream)) return u;
            if (u.BackupOption.Has(BackupOption.IsReupload)) cache.Remove(u.Path());
            // Falls back to the unit itself when the cache returns no entry.
            var fingerprint = cache.Create(u) ?? u;
            return fingerprint;
        }

        public static Stream GetStream(string mypath)
        {
            // Works only while a batch is being uploaded; at any other time the field is null.
            return instance.Value.lockedFilesVssStream.GetInitializedVssStream(mypath);
        }

        public static void Clear()
        {
            // Empties the pending queue by swapping in a new collection; IsRunning is not checked.
            instance.Value.EmptyFileQueue();
        }
    }
}

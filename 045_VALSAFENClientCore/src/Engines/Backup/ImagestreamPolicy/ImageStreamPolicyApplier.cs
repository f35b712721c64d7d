/*
 * Dispatches image-stream folders to their retention policies, and clears the move-to-cloud
 * notification date stored in the protect database. Apply runs the archive and time-limited
 * policies on each folder as it reaches it. It skips forever-save and cloud-time-limited folders,
 * and collects replicate folders for one ImageStreamReplicatePolicy run at the end. Both reset
 * methods build their own ProtectRepository over DB.DB.ProtectSync() and log any exception instead
 * of throwing it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.Repositories.Protect;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;
using VALSAFEN.Client.Core.Engines.Domain;
using Operations;
using Operations.Logger;

namespace VALSAFEN.Client.Core.Engines.Backup.ImagestreamPolicy
{
    public static class ImageStreamPolicyApplier
    {
        static readonly ILog Log = Context.I.LogManager.GetLog(MethodBase.GetCurrentMethod().DeclaringType);

        public static void Apply(IBackupSession session, IProtectRepository protectRepository, IEnumerable<DataUnit> folders)
        {
            Guard.AgainstNull(session, "session");
            Guard.AgainstNull(protectRepository, "protectRepository");
            Guard.AgainstNull(folders, "folders");

            var replicatefolders = new List<DataUnit>();
            // The cast is lazy, so a unit that is not an ImageStreamFolderUnit becomes null and
            // throws only when the loop reaches it. By then, earlier folders may already have had
            // archive or time-limited deletions applied.
            var list = folders.Select(folder => folder as ImageStreamFolderUnit);
            foreach (var folderUnit in list)
            {
                if (folderUnit == null)
                {
                    throw new ArgumentException("Wrong object type");
                }

                switch (folderUnit.PolicyType)
                {
                    case ImageStreamPolicyType.ForeverSave:
                    case ImageStreamPolicyType.CloudTimeLimitedBackup:
                        break;
                    case ImageStreamPolicyType.Replicate:
                        replicatefolders.Add(folderUnit);
                        break;
                    case ImageStreamPolicyType.Archive:
                        var archivePolicy = new ImageStreamArchivePolicy(session);
                        archivePolicy.Apply(folderUnit, protectRepository);
                        break;
                    case ImageStreamPolicyType.TimeLimitedBackup:
                        var timeLimitedBackupPolicy = new ImageStreamTimeLimitedPolicy(session);
                        timeLimitedBackupPolicy.Apply(folderUnit, protectRepository);
                        break;
                    // An unlisted policy value also throws partway through the loop.
                    default:
                        throw new InvalidEnumArgumentException();

                }
            }

            // Replicate folders are purged together, after every other folder has been handled,
            // and only when at least one was found.
            if (replicatefolders.Count > 0)
            {
                var replicatePolicy = new ImageStreamReplicatePolicy();
                replicatePolicy.Apply(session, session.Bus, protectRepository, replicatefolders);
            }
        }

        /// <summary>
        /// Uses one writer to call ResetMoveToCloudNotificationDate for each folder string and logs
        /// the count returned. An exception skips the remaining folders and is only logged.
        /// </summary>
        public static void ResetMoveToCloudNotificationDateForFolders(IReadOnlyCollection<string> folders)
        {
            Log.Debug("ResetMoveToCloudNotificationDateForFolders for [{0}]", string.Join(",", folders));

            try
            {
                var protectRepository = new ProtectRepository(DB.DB.ProtectSync());
                using (var protectWriter = protectRepository.OpenWriter())
                {
                    foreach (var folder in folders)
                    {
                        var numberOfAffectedRecords = protectWriter.ResetMoveToCloudNotificationDate(folder);
                        Log.Debug("ResetMoveToCloudNotificationDateForFolders for {0} records done", numberOfAffectedRecords);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error in ResetMoveToCloudNotificationDateForFolders");
            }
        }

        /// <summary>
        /// Clears NotificationMoveToCloudSentOn on every record that has it set, so the archive
        /// policy's notification predicate matches the record again. Files with no record, or with
        /// the value already clear, are skipped. Changed records are written in one call after the
        /// reader is disposed.
        /// </summary>
        public static void ResetMoveToCloudNotificationDateForFiles(IReadOnlyCollection<string> files)
        {
            using (var operation = Log.Operation())
            {
                try
                {
                    var protectRepository = new ProtectRepository(DB.DB.ProtectSync());
                    var entriesToUpdate = new List<IProtectRecord>();
                    using (var reader = protectRepository.OpenReader())
                    {
                        foreach (var file in files)
                        {
                            var record = reader.Read(file);
                            if (record != null && record.NotificationMoveToCloudSentOn != null)
                            {
                                record.NotificationMoveToCloudSentOn = null;
                                entriesToUpdate.Add(record);
                            }
                        }
                    }

                    if (entriesToUpdate.Any())
                    {
                        operation.Debug("Reseting Move To Cloud Notification Date for [{0}] files", entriesToUpdate.Count);
                        protectRepository.Write(entriesToUpdate);
                    }
                }
                catch (Exception ex)
                {
                    operation.Error(ex, ex.Message);
                }
            }            
        }
    }
}

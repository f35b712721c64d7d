/*
 * Deletes files under an image-stream root folder once the protect database shows they qualify,
 * and sends advance notice of deletions that fall due soon. Apply stores the root and repository,
 * announces the run, then enumerates the folder, first opening the network connection if the root
 * lies on a share. Ordinary files are walked first, then the reparse points found along the way.
 * Each batch goes to DoRetention, which reads the file's fingerprint and asks the overridable
 * GetUTCDateWhenFileNeedsToBeDeleted when the file is due. Due files go to DeletePhysical, and
 * files due soon are gathered into one notification per batch.
 */
using Alphaleonis.Win32.Filesystem;
using System;
using System.Collections.Generic;
using System.Linq;
using File = Alphaleonis.Win32.Filesystem.File;
using Path = Alphaleonis.Win32.Filesystem.Path;
using Directory = Alphaleonis.Win32.Filesystem.Directory;
using System.IO;
using System.Threading;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;
using VALSAFEN.Client.Core.Engines.Backup.BackupsetFilter;
using VALSAFEN.Client.Core.Engines.Backup.Enumerators;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Events.FileFolder;
using VALSAFEN.Client.Core.Events.Notifications;
using VALSAFEN.Client.Core.Properties;
using Operations;
using DorbeVex.Client.Library.Core.Impersonation;
using ReparsePointEnumerator = DorbeVex.Client.Library.Core.Enumerators.ReparsePointEnumerator;

namespace VALSAFEN.Client.Core.Engines.Backup.ImagestreamPolicy
{
    public class ImageStreamArchivePolicy : RetentionPolicyBase
    {
        /// <summary>
        /// Set by Apply before NotifyStart runs. NotifyStart and the overrides in derived policies
        /// read it, so it must be assigned first.
        /// </summary>
        protected ImageStreamFolderUnit RootFolderUnit;
        IProtectRepository _protectRepository;

        public ImageStreamArchivePolicy(IBackupSession backupSession)
            : base(backupSession)
        {
        }

        public void Apply(
            ImageStreamFolderUnit rootFolderUnit,
            IProtectRepository protectRepository)
        {
            Guard.AgainstNull(rootFolderUnit, "rootFolderUnit");
            Guard.AgainstNull(protectRepository, "protectRepository");
            RootFolderUnit = rootFolderUnit;
            _protectRepository = protectRepository;
            NotifyStart();

            // A non-null connection means NetworkManager maps the root's full path to a network
            // share. A local path goes straight to enumeration.
            var folderNetworkConnection = BackupSession.NetworkManager.GetNetConnection(Path.GetFullPath(rootFolderUnit.Path()));
            if (folderNetworkConnection == null)
            {
                EnumerateAndDelete(rootFolderUnit);
            }
            else
            {
                EnumerateAndDeleteOnShare(rootFolderUnit, folderNetworkConnection);
            }
        }

        protected virtual void NotifyStart()
        {
            BackupSession.Bus.Event<Info>()
                .Raise(String.Format(Resources.ImageStreamArchivePolicy_NotifyStart_Deleting_all_contents_of_0_EvtMsg,
                                           RootFolderUnit.Path()));
        }

        private void EnumerateAndDeleteOnShare(ImageStreamFolderUnit folderUnit, INetworkConnection networkConnection)
        {
            // The connection is opened only when the folder cannot be opened as it is. If opening
            // fails, the error is logged and raised on the bus, and nothing under this root is
            // deleted.
            if (!folderUnit.CanOpen())
            {
                try
                {
                    BackupSession.NetworkManager.OpenNetConnection(networkConnection);
                }
                catch (Exception ex)
                {
                    var msg = String.Format(Resources.ImageStreamArchivePolicy_EnumerateAndDeleteOnShare_Cannot_connect_to__0__1_EventMsg, networkConnection.RemoteName, ex.Message);
                    Log.Error(ex, msg);
                    BackupSession.Bus.Event<Client.Core.Events.Notifications.Error>()
                        .Raise(msg);
                    return;
                }
            }

            EnumerateAndDelete(folderUnit);
        }

        private void EnumerateAndDelete(ImageStreamFolderUnit folderUnit)
        {
            using (Operation operation = this.Operation())
            {
                var filter = new AdvancedFolderBackupFilter(false);
                var fileEnumerator = new FileEnumerator(new[] { folderUnit }, filter, BackupSession.Bus);
                // One fingerprint reader serves both passes and is disposed only after the reparse
                // points have been handled.
                using (var p = _protectRepository.OpenFingerprintReader())
                {
                    foreach (var files in fileEnumerator.NextFiles(100, long.MaxValue, Int32.MaxValue, null, null))
                    {
                        DoRetention(files, p);
                    }

                    // ReparsePoints is read only after the file loop has run to its end. The
                    // reparse-point pass reuses the same filter so both passes select units alike.
                    var reparsePoints = fileEnumerator.ReparsePoints.ToList();
                    if (Log.IsDebugEnabled)
                    {
                        operation.Debug("Found '{0}' reparse points under ({1})", reparsePoints.Count, WindowsUserContext.WhoAmI());
                    }

                    var reparsePointEnumerator = new ReparsePointEnumerator(reparsePoints, filter, BackupSession.NetworkManager, BackupSession.Bus);
                    IEnumerable<IReadOnlyCollection<DataUnit>> GetNextFiles() => reparsePointEnumerator.NextFiles(100, long.MaxValue, Int32.MaxValue, null, null);

                    foreach (var files in GetNextFiles())
                    {
                        DoRetention(files, p);
                    }
                }
            }
        }

        /// <summary>
        /// Compares each file's due date with the current UTC time. A date at or before now
        /// triggers DeletePhysical as a named sub-operation. A later date within
        /// MaxDaysToSendReportBeforeFileIsDeleted adds a notification entry. A null date leaves the
        /// file alone.
        /// </summary>
        void DoRetention(IReadOnlyCollection<DataUnit> files, IFingerprintReader reader)
        {
            using (Operation operation = this.Operation())
            {
                var notificationData = new List<RetentionPolicyBase.FileDeletionNotificationData>();

                foreach (var file in files)
                {
                    operation.Debug("Retent '{0}'", file.Path());

                    var fp = reader.Read(file);
                    var dateWhenFileShouldBeDeleted = GetUTCDateWhenFileNeedsToBeDeleted(fp, file);
                    if (dateWhenFileShouldBeDeleted.HasValue)
                    {
                        if (dateWhenFileShouldBeDeleted.Value <= DateTime.UtcNow)
                        {
                            operation.Operation("DeletePhysical", () => DeletePhysical(file));
                        }
                        else if ((dateWhenFileShouldBeDeleted.Value - DateTime.UtcNow).TotalDays <= MaxDaysToSendReportBeforeFileIsDeleted)
                        {
                            operation.Debug("Send notification");
                            // Days are rounded up, so a file due in 4.2 days is reported as 5.
                            notificationData.Add(new RetentionPolicyBase.FileDeletionNotificationData
                            {
                                FullName = file.Path(),
                                DaysToDeletion = (int)Math.Ceiling((dateWhenFileShouldBeDeleted.Value - DateTime.UtcNow).TotalDays)
                            });
                        }
                    }
                }

                if (notificationData.Count > 0)
                {
                    // The predicate selects protect records whose NotificationMoveToCloudSentOn
                    // has no value.
                    // ImageStreamPolicyApplier.ResetMoveToCloudNotificationDateForFiles clears
                    // that value.
                    SendEmailNotification(notificationData, BackupSession, FileFolderPolicy.RetentionPolicyType.ImageStreamMoveToCloud,
                        record => !record.NotificationMoveToCloudSentOn.HasValue);
                }
            }
        }

        /// <summary>
        /// A file is due at once when its fingerprint has a non-default ModifyDateUtc equal to the
        /// unit's current modification time. A missing fingerprint or a changed file yields null
        /// and is kept. DoRetention reads the clock again after this returns, so the returned
        /// UtcNow always passes its at-or-before-now check.
        /// </summary>
        protected virtual DateTime? GetUTCDateWhenFileNeedsToBeDeleted(Fingerprint fp, DataUnit unit)
        {
            if (fp != null && fp.ModifyDateUtc != default && fp.ModifyDateUtc == unit.ModificationTimeUtc())
            {
                return DateTime.UtcNow;
            }

            return null;
        }

        /// <summary>
        /// Makes up to five attempts and sleeps 100 ms after each failure. The first success raises
        /// FileDeletedByRetentionPolicy with the unit's Path and returns. If all attempts throw,
        /// the last exception is logged and raised as a warning, and nothing is rethrown.
        /// </summary>
        void DeletePhysical(DataUnit unit)
        {
            // A snapshot unit is replaced by its OriginalUnit, so the deletion and the event use
            // that unit's paths.
            var snapshotDataUnit = unit as IVssSnapshotDataUnit;
            if (snapshotDataUnit != null)
            {
                unit = snapshotDataUnit.OriginalUnit;
            }

            Exception ex = null;
            for (int count = 0; count < 5; count++)
            {
                try
                {
                    // Linked files are deleted through ProtectPath, not Path. Attributes are set
                    // to Normal before each file delete to clear flags such as read-only.
                    if (unit is LinkedFile)
                    {
                        File.SetAttributes(unit.ProtectPath(), FileAttributes.Normal);
                        File.Delete(unit.ProtectPath());
                        Log.Debug("Deleted '{0}'", unit.ProtectPath());
                    }
                    else if (unit is BackupsetFile)
                    {
                        File.SetAttributes(unit.Path(), FileAttributes.Normal);
                        File.Delete(unit.Path());
                        Log.Debug("Deleted '{0}'", unit.Path());
                    }
                    else if (unit is BackupsetFolder)
                    {
                        Directory.Delete(unit.Path());
                        Log.Debug("Deleted '{0}'", unit.Path());
                    }

                    BackupSession.Bus.Event<FileDeletedByRetentionPolicy>()
                        .Raise(new FileDeletedByRetentionPolicyArgs(unit.Path(), FileDeletedByRetentionPolicyLocation.Local));

                    return;
                }
                catch (Exception e)
                {
                    ex = e;
                    Thread.Sleep(100);
                }
            }

            if (ex != null)
            {
                Log.Error(ex, "Cannot delete entry");
                BackupSession.Bus.Event<Warn>()
                    .Raise(ex.Message);
            }
        }
    }
}

/*
 * Base for retention policies that warn about files a policy will remove, holding the backup
 * session and a repository over the protect database. SendEmailNotification reads each file's
 * stored record and stamps the first notification time for the policy type when notification
 * applies. It raises FileToRemoveByRetentionPolicy with the stored time, and writes newly stamped
 * records in one batch after the reader is closed.
 */
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.Repositories.Protect;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;
using VALSAFEN.Client.Core.Engines.Backup.FileFolderPolicy;
using VALSAFEN.Client.Core.Events.FileFolder;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace VALSAFEN.Client.Core.Engines.Backup
{
    public abstract class RetentionPolicyBase : Logged
    {
        /// <summary>
        /// Per-file input: FullName is the key used to read the protect record, and DaysToDeletion
        /// is passed unchanged into the raised event.
        /// </summary>
        protected class FileDeletionNotificationData
        {
            public string FullName { get; set; }
            public Int32 DaysToDeletion { get; set; }
        }
        /// <summary>
        /// A null session throws; the repository is built once here and opened for reading on every
        /// SendEmailNotification call.
        /// </summary>
        protected RetentionPolicyBase(IBackupSession backupSession)
        {
            Guard.AgainstNull(backupSession, "backupSession");

            BackupSession = backupSession;

            ProtectRepositoryInstance = new ProtectRepository(DB.DB.ProtectSync());
        }
        protected readonly IBackupSession BackupSession;

        protected IProtectRepository ProtectRepositoryInstance { get; }

        protected readonly Int32 MaxDaysToSendReportBeforeFileIsDeleted = 3;

        /// <summary>
        /// A null predicate keeps every record; records it rejects are skipped entirely, with no
        /// stamp and no event.
        /// </summary>
        protected void SendEmailNotification(IEnumerable<FileDeletionNotificationData> files, IBackupSession session, RetentionPolicyType policyType, Func<IProtectRecord, bool> predicate = null)
        {
            var dbRecordsToSave = new List<IProtectRecord>();
            // One timestamp per call, so all records stamped in the same run share the same time.
            var dtNow = DateTime.Now;
            using (var protectRepositoryReader = ProtectRepositoryInstance.OpenReader())
            {
                foreach (var file in files)
                {
                    var dbRecord = protectRepositoryReader.Read(file.FullName);

                    // Files with no stored record get neither a stamp nor an event.
                    if (dbRecord == null)
                    {
                        continue;
                    }

                    if (predicate != null && !predicate(dbRecord))
                    {
                        continue;
                    }

                    var dbRecordNeedToSave = false;
                    // Deleted-file and unchanged-file policies always stamp; move-to-cloud stamps
                    // only when the account has SendEmailReport set. For example, move-to-cloud
                    // with SendEmailReport off and no stored time saves nothing, and the switch
                    // below finds no time, so no event is raised either.
                    var canSendEmail = (BackupSession.Account.SendEmailReport ||
                        policyType.In(RetentionPolicyType.FileFolderRemoveDeletedFiles,
                                        RetentionPolicyType.FileFolderRemoveUnchangedFiles));
                    if (canSendEmail)
                    {
                        // 判断是否已经记录过通知时间，没有的话就记录并入库.
                        if (policyType == RetentionPolicyType.FileFolderRemoveDeletedFiles)
                        {
                            // Only the first time is written and an existing value is left as is,
                            // so a record is saved only on the run that first stamps it.
                            if (!dbRecord.NotificationDeletedSentOn.HasValue)
                            {
                                dbRecord.NotificationDeletedSentOn = dtNow;
                                dbRecordNeedToSave = true;
                            }
                        }

                        if (policyType == RetentionPolicyType.ImageStreamMoveToCloud)
                        {
                            if (!dbRecord.NotificationMoveToCloudSentOn.HasValue)
                            {
                                dbRecord.NotificationMoveToCloudSentOn = dtNow;
                                dbRecordNeedToSave = true;
                            }
                        }

                        if (policyType == RetentionPolicyType.FileFolderRemoveUnchangedFiles)
                        {
                            if (!dbRecord.NotificationUnchangedSentOn.HasValue)
                            {
                                dbRecord.NotificationUnchangedSentOn = dtNow;
                                dbRecordNeedToSave = true;
                            }
                        }

                        if (dbRecordNeedToSave)
                        {
                            dbRecordsToSave.Add(dbRecord);
                        }
                    }
                    // Reads the time for this policy type, whether it was stamped just now or by
                    // an earlier run.
                    DateTime? notificationSentOn;
                    switch (policyType)
                    {
                        case RetentionPolicyType.FileFolderRemoveDeletedFiles:
                            notificationSentOn = dbRecord.NotificationDeletedSentOn;
                            break;
                        case RetentionPolicyType.FileFolderRemoveUnchangedFiles:
                            notificationSentOn = dbRecord.NotificationUnchangedSentOn;
                            break;
                        case RetentionPolicyType.ImageStreamMoveToCloud:
                            notificationSentOn = dbRecord.NotificationMoveToCloudSentOn;
                            break;
                        default:
                            // Any other policy type throws here, ending the call before the batch
                            // write, so stamps collected so far are not saved.
                            throw new InvalidEnumArgumentException();
                    }
                    if (notificationSentOn.HasValue)
                    {
                        session.Bus.Event<FileToRemoveByRetentionPolicy>()
                                .Raise(new FileRetentionPolicyInfo(file.FullName, file.DaysToDeletion, notificationSentOn.Value, policyType));
                    }
                    
                }
            }

            //保存结果到本地数据库.
            if (dbRecordsToSave.Count > 0)
            {
                // Written after the reader is disposed, in one batch.
                ProtectRepositoryInstance.Write(dbRecordsToSave);
            }
        }
    }
}

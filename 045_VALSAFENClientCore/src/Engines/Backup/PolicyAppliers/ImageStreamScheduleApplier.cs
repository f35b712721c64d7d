using System.Collections.Generic;
using System;
using System.Linq;
using Operations;
using Operations.Logger;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Schedule;
using VALSAFEN.Contracts.Pelnotia.ImageStream;
using DorbeVex.Client.Library.Core.TaskScheduler;

namespace VALSAFEN.Client.Core.Engines.Backup.PolicyAppliers
{
    /// <summary>
    /// Registers one scheduled image-stream backup per folder that has a schedule, under the
    /// account's login, and removes the image-stream tasks of folders that are no longer listed.
    /// </summary>
    public class ImageStreamScheduleApplier : Logged
    {
        private readonly Account _account;

        public ImageStreamScheduleApplier(IBackupSession session) : this(session.Account)
        {
        }

        public ImageStreamScheduleApplier(Account account)
        {
            _account = Guard.AgainstNull(account, nameof(account));
        }

        /// <summary>
        /// Settings the server did not send leave the registered tasks as they are.
        /// </summary>
        public void ApplyPolicy(ImageStreamSettings settings, string osUser)
        {
            if (settings?.ImageStreamFolders == null)
            {
                return;
            }

            ApplySchedule(ScheduledTaskIdentity.FromPrincipalName(osUser),
                settings.ImageStreamFolders.Select(ImageStreamFolderUnit.FromImageStreamFolder).ToList());
        }

        public void ApplySchedule(ScheduledTaskIdentity identity, IEnumerable<ImageStreamFolderUnit> folders)
        {
            using (Operation operation = this.Operation())
            {
                var scheduled = new List<string>();
                foreach (ImageStreamFolderUnit folder in folders.Where(f => f.Schedule != null))
                {
                    operation.Info("Scheduling image stream folder {0}", folder.FolderId);
                    BackupScheduler.ScheduleImageStreamBackup(_account.Login, folder.Schedule, identity, folder.FolderId);
                    scheduled.Add(folder.FolderId);
                }

                BackupScheduler.UnscheduleImageStreamBackup(_account.Login, scheduled);
            }
        }
    }
}

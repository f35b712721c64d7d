/*
 * Persists the user's online-backup selection in the backupset table and moves it into and out of
 * an IProtectManager. Load clears the manager and applies a Fileset built from the stored rows,
 * including excluded entries. The two-list Save loads the current selection, adds the new files
 * and folders, and saves the whole set. The manager Save compares the stored set with the new one
 * and cleans protect-history entries for removed paths. It then replaces all online-backup rows
 * with the manager's files and folders.
 */
using DorbeVex.Common.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using VALSAFEN.Client.Core.DB.Repositories.Protect;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Backup.FileSet;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Recovery.Delete;
using DorbeVex.Client.Library.Core.Delete;

namespace VALSAFEN.Client.Core.DB.Repositories
{
    public static class OnlineBackupRepository
    {
        /// <summary>
        /// A single shared instance serves every call, since the class is static and keeps no
        /// per-user state.
        /// </summary>
        private static readonly IBackupsetRepository BackupsetRepo = new BackupsetRepository();

        public static void Load(string username, IProtectManager protectManager)
        {
            Guard.AgainstNullOrEmpty(username, "username");
            Guard.AgainstNull(protectManager, "protectManager");

            // The manager is cleared first, so after Load it holds only the stored selection and
            // nothing from earlier use.
            protectManager.Clear();

            var loaded = new List<BackupsetRepositoryItem>();
            BackupsetRepo.LoadFileset(username, BackupOption.IsOnlineBackup);

            // Selects rows whose backupOptions bit field has the IsOnlineBackup bit set, so rows
            // also carrying other flags are included.
            foreach (DatabaseRow row in DB.Config().ExecuteQuery("SELECT * FROM backupset WHERE username = ? AND backupOptions & ?", username, BackupOption.IsOnlineBackup))
            {
                string entryPath = row.As<string>("entryPath");
                BackupOption backupOption = row.As<BackupOption>("backupOptions");

                if (row.As<bool>("isExcluded"))
                {
                    // Excluded entries are kept with the exclusion flag set and are not dropped.
                    // The size passed in is always zero at this point.
                    loaded.Add(new BackupsetRepositoryItem(entryPath, backupOption, 0L, true));
                    continue;
                }

                loaded.Add(new BackupsetRepositoryItem(entryPath, backupOption, 0L, false));
            }

            var fileset = new Fileset(loaded);
            protectManager.ApplyFileset(fileset);
        }

        public static void Save(string username, IReadOnlyCollection<string> fileNames, IReadOnlyCollection<string> dirNames)
        {
            Guard.AgainstNullOrEmpty(username, "username");
            Guard.AgainstNull(fileNames, "fileNames");
            Guard.AgainstNull(dirNames, "dirNames");

            // Returns without touching storage when both lists are empty.
            if (!fileNames.Any() && !dirNames.Any())
                return;

            IProtectManager protectManager = Global.ProtectManagerFactory.Create();
            // The current selection is loaded first, so the new paths are added to it and do not
            // replace it.
            Load(username, protectManager);

            foreach (var fileName in fileNames)
            {
                protectManager.AddProtectFile(fileName, false);
            }

            foreach (var dirName in dirNames)
            {
                protectManager.AddProtectDir(dirName, false);
            }

            Save(username, protectManager);
        }

        public static void Save(string username, IProtectManager protectManager, bool calcBackupsetSize = true)
        {
            Guard.AgainstNullOrEmpty(username, "username");
            Guard.AgainstNull(protectManager, "protectManager");

            var newFileset = protectManager.GetFileset();
            // The stored set must be read before BackupsetRepo.Delete below, otherwise there would
            // be nothing to compare against.
            var old = BackupsetRepo.LoadFileset(username, BackupOption.IsOnlineBackup);
            var diff = new ProtectHistoryUpdate(old, newFileset);
            using (IProtectRepositoryCleaner p = new ProtectRepository(Client.Core.DB.DB.ProtectSync()).OpenCleaner())
            {
                p.Delete(diff.ToRemove, diff.ToSkip);
            }
            // The stored rows are replaced completely: all online-backup rows for the user are
            // deleted, then files and then folders are inserted from the manager.
            BackupsetRepo.Delete(username, BackupOption.IsOnlineBackup);
            var files = protectManager.GetFiles(calcBackupsetSize);
            BackupsetRepo.Insert(username, files);
            var dirs = protectManager.GetDirs(calcBackupsetSize);
            BackupsetRepo.Insert(username, dirs);
        }
    }
}

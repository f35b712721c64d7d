/*
 * Cloud variant for Exchange backups. It uses a NullCacheRepository, reports every file as NEW,
 * never caches, and builds ExchangeCloudPackage instances that carry the database's backup
 * manager.
 */
using DorbeVex.Client.Library.Core.Backup;
using DorbeVex.Client.Library.Core.Exchange;
using VALSAFEN.Client.Core.AccountManagement.User;
using DorbeVex.Client.Library.EventBus;
using DorbeVex.Client.Library.Exceptions;
using DorbeVex.ObraLio.Cache;
using DorbeVex.ObraLio.Contracts;
using DorbeVex.ObraLio.Transfer;

namespace DorbeVex.ObraLio.Exchange
{
    #pragma warning disable 1591
    public class ExchangeCloud : Cloud
    {
        protected readonly ExchangeBackupManager backupManager;

        public ExchangeCloud(Account account, ExchangeBackupManager backupManager, Batcher batcher, IEventBus bus) :
        base(account, batcher, bus, new NullCacheRepository(), false)
        {
            // The manager is required because every package created here receives it.
            if (backupManager == null) throw new System.ArgumentNullException("backupManager");

            this.backupManager = backupManager;
        }

        protected override CloudPackage GetNewCloudPackage(System.Collections.Generic.List<BackupsetFile> backupsetFilesToProcess)
        {
            return new ExchangeCloudPackage(this, backupsetFilesToProcess, backupManager);
        }

        /// <summary>
        /// The stored modify time is ignored, so every Exchange file is sent in full as a new file.
        /// </summary>
        public override FileStatus GetStatus(BackupsetFile file, System.DateTime modifyTimeInDb)
        {
            return FileStatus.NEW;
        }

        protected override bool ShouldCache(BackupsetFile backupsetFile)
        {
            return false;
        }
    }
}

/*
 * Cloud package for Exchange. It demands a non-null backup manager and an ExchangeCloud parent,
 * reports that it never holds more than one file, and wraps each file as an ExchangeCloudFile.
 */
using System.Collections.Generic;
using DorbeVex.Client.Library.Core.Backup;
using DorbeVex.Client.Library.Core.Exchange;
using DorbeVex.Common;
using DorbeVex.ObraLio.Cache;
using DorbeVex.ObraLio.Transfer;

namespace DorbeVex.ObraLio.Exchange
{
    #pragma warning disable 1591
    public class ExchangeCloudPackage : CloudPackage
    {
        protected readonly ExchangeBackupManager backupManager;
        readonly ExchangeCloud cloud;

        public ExchangeCloudPackage(Cloud parent, List<BackupsetFile> backupsetFiles, ExchangeBackupManager backupManager) : base(parent, backupsetFiles)
        {
            Guard.AgainstNull(backupManager, "backupManager");

            // The as-cast gives null for any other Cloud type, which the next guard rejects.
            cloud = parent as ExchangeCloud;

            Guard.AgainstNull(cloud, "Exchange package needs an Exchange cloud");

            this.backupManager = backupManager;
        }

        protected override bool HasMoreThanOneFile
        {
            get { return false; }
        }

        /// <summary>
        /// This factory is what makes uploads use the Exchange LogicalPath and its existence check.
        /// </summary>
        protected override CloudFile NewCloudFile(BackupsetFile file)
        {
            return new ExchangeCloudFile(file);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Recovery;
using VALSAFEN.Client.Core.Engines.Recovery.Delete;
using VALSAFEN.Client.Core.Exceptions;
using Operations;
using Operations.Logger;

namespace VALSAFEN.Client.Core.Engines.Backup.ImagestreamPolicy
{
    /// <summary>
    /// Replicate policy: the cloud keeps only the current version of each file under the given
    /// folders. The recovery set is refreshed, this machine's files under each folder are looked up
    /// in it, and their older versions are deleted from the cloud and the protect database.
    /// </summary>
    public class ImageStreamPurgeOldVersions : Logged
    {
        private readonly IBackupSession _session;

        public ImageStreamPurgeOldVersions(IBackupSession session)
        {
            Guard.AgainstNull(session, "session");
            _session = session;
        }

        public void For(IReadOnlyCollection<DataUnit> backupset, IProtectRepository protectRepository)
        {
            using (var operation = this.Operation())
            {
                if (!RecoveryService.TryRefresh(_session.Account, TimeSpan.FromSeconds(10), 3))
                {
                    throw new VALSAFENException("The refreshing of recovery was failed");
                }

                var recoverySystem = new RecoveryStore(null).GetSystems()
                    .FirstOrDefault(sys => sys.Name.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase));
                if (recoverySystem == null)
                {
                    operation.Warn("No recovery system for '{0}': nothing to purge.", Environment.MachineName);
                    return;
                }

                var files = backupset
                    .Select(unit => recoverySystem.FindRelativelyToMe(Environment.MachineName + "\\" + unit.Path()))
                    .Where(unit => unit != null)
                    .SelectMany(unit => unit.IsContainer ? unit.Enumerate() : new[] { unit })
                    .Where(unit => unit.OldVersions().Length > 0)
                    .ToArray();
                if (files.Length == 0)
                {
                    return;
                }

                string error = null;
                var deleteProcessor = new DeleteProcessor(Environment.MachineName, files, protectRepository);
                deleteProcessor.Finish += (s, args) => error = args.ErrorMessage;
                deleteProcessor.Delete(true);

                if (error != null)
                {
                    throw new VALSAFENException(error);
                }

                operation.Info("Old versions of {0} file(s) purged.", files.Length);
            }
        }
    }
}

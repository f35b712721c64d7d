using System;
using System.Collections.Generic;
using System.Linq;
using VALSAFEN.Client.Core.Engines.Backup.LocalBackup;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Recovery.Delete;

namespace VALSAFEN.Client.Core.Engines.Recovery.LocalBackup
{
    /// <summary>
    /// Deletes units of the local backup (the LocalBackupRecoveryFile/Directory the recovery control
    /// shows) from the local backup server, as DeleteProcessor deletes the server's; Finish fires
    /// once, with the error message when the local backup server failed.
    /// </summary>
    public sealed class LocalBackupDeleteProcessor : IDeleteProcessor
    {
        private readonly DataUnit[] _files;
        private readonly DataUnit[] _folders;
        private readonly ILocalBackupManager _localBackupManager;

        public event FinishDeleteHandler Finish;
        public event DeleteProgressHandler Progress;

        public LocalBackupDeleteProcessor(IEnumerable<DataUnit> dataUnits, ILocalBackupManager localBackupManager)
        {
            DataUnit[] units = Guard.AgainstNull(dataUnits, "dataUnits").ToArray();
            _localBackupManager = Guard.AgainstNull(localBackupManager, "localBackupManager");
            _folders = Array.FindAll(units, unit => unit.IsContainer);
            _files = Array.FindAll(units, unit => !unit.IsContainer);
        }

        public void Delete()
        {
            string error = null;
            try
            {
                _localBackupManager.TryExecute(server => server.DeleteUnits(_folders.Concat(_files), true), true);
            }
            catch (Exception e)
            {
                error = e.Message;
            }

            Progress?.Invoke(this, new DeleteProgressEventArgs
            {
                FilesTotal = _files.Length,
                FoldersTotal = _folders.Length,
                ErrorMessage = error
            });
            Finish?.Invoke(this, new FinishDeleteEventArgs
            {
                FilesProcessed = error == null ? _files.Length : 0,
                FilesTotal = _files.Length,
                FoldersProcessed = error == null ? _folders.Length : 0,
                FoldersTotal = _folders.Length,
                ErrorMessage = error
            });
        }
    }
}

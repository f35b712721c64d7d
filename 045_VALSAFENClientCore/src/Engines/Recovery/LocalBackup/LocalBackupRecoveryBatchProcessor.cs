using System;
using Alphaleonis.Win32.Filesystem;
using VALSAFEN.Client.Core.DB.LocalBackup;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Recovery.Exceptions;
using VALSAFEN.Client.Core.Properties;

namespace VALSAFEN.Client.Core.Engines.Recovery.LocalBackup
{
    /// <summary>
    /// Restores one batch of files from the local backup folder: each file's archive is copied
    /// out of the local backup into the batch's folder and moved to its final path, where the
    /// session's override resolver decides about a file already there.
    /// </summary>
    public class LocalBackupRecoveryBatchProcessor : RecoveryBatchProcessorBase
    {
        private static readonly object OverrideSync = new object();

        public LocalBackupRecoveryBatchProcessor(IRecoverySession recoverySession)
            : base(recoverySession)
        {
        }

        public override bool ExecuteOverrideAction(Func<bool> overrideAction)
        {
            lock (OverrideSync)
                return overrideAction();
        }

        public override void Pause()
        {
            State = States.Pause;
        }

        public override void Resume()
        {
            State = States.Recovery;
        }

        public override void Recover()
        {
            foreach (DataUnit dataUnit in Batch)
            {
                if (IsStop())
                    break;

                string system = dataUnit.RootRoot()?.Path();
                string fileName = dataUnit.Path();
                try
                {
                    RecoverFile(system, fileName, dataUnit);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception e)
                {
                    Log.Error(e, fileName);
                    OnFileError(e, system, fileName, dataUnit.Size);
                }
            }
        }

        private void RecoverFile(string system, string fileName, DataUnit dataUnit)
        {
            OnFileStarted(system, fileName, dataUnit.Size);
            OnOperation(Resources.Downloading, system, fileName);

            string finalFilePath;
            if (!FileNameResolver.TryCreateFinalFilePath(fileName, system.Trim(Path.DirectorySeparatorChar), string.Empty, out finalFilePath))
            {
                OnFileSuccess(fileName, dataUnit.Size, dataUnit.ModificationTime, true);
                return;
            }

            string recoveredFilePath = null;
            LocalBackupManager.TryExecute(localBackupServer =>
            {
                LocalBackupArchive archive;
                if (!localBackupServer.TryGetArchiveData(fileName, out archive))
                    throw new FileRecoveryFailedException(fileName, null);

                localBackupServer.RecoverFile(archive.ArchiveName, UncompressDirectoryPath, Cancellation);
                recoveredFilePath = Path.Combine(UncompressDirectoryPath, archive.ArchiveName);
            }, throwException: true);
            Cancellation.ThrowIfCancellationRequested();

            bool skipped = false;
            if (File.Exists(finalFilePath))
            {
                skipped = ExecuteOverrideAction(() =>
                {
                    switch (OverrideResolver.ResolveFileAction(finalFilePath))
                    {
                        case OverrideAction.Override:
                            File.SetAttributes(finalFilePath, System.IO.FileAttributes.Normal);
                            File.Delete(finalFilePath);
                            return false;
                        case OverrideAction.Skip:
                            return true;
                        default:
                            throw new NotSupportedException();
                    }
                });
            }

            if (skipped)
                File.Delete(recoveredFilePath);
            else
            {
                Directory.CreateDirectory(Path.GetDirectoryName(finalFilePath));
                File.Move(recoveredFilePath, finalFilePath);
            }

            OnFileSuccess(system + "\\" + fileName, dataUnit.Size, File.GetLastWriteTime(finalFilePath), skipped);
        }
    }
}

/*
 * Bridge to an external library, ordered by Priority. Callers initialize and uninitialize it, and
 * check whether it is available and has scanning enabled. They can ask whether a user may back up,
 * scan a file using a StringBuilder of a given length, and bracket each backup session with begin
 * and end calls.
 */
using System;
using System.Text;
using DorbeVex.ObraLio.Contracts;
using VALSAFEN.Client.Core.Engines.Backup.Statistics;

namespace VALSAFEN.Client.Core.ExternalLibrary
{
    public interface ILibraryCommunicator
    {
        int Priority { get; }

        uint Initialize();

        bool IsScanningEnabled();

        void Uninitialize();

        void BackupSessionBegin(BackupType backupType, string backupId);

        void BackupSessionEnd(BackupType backupType, IBackupStatistics statistics, Exception exception);

        bool ScanFile(string filePath, StringBuilder sb, uint length);

        bool IsBackupAllowed(string username);

        bool IsAvailable();
    }
}

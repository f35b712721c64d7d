using System;
using System.Text;
using DorbeVex.Client.Library.Core.Backup.Statistics;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.ObraLio.ExternalLibrary
{
    /// <summary>
    /// An interface that defines methods for backup-related integrations within the ObraLio.
    /// </summary>
    public interface ILibraryCommunicator
    {
        /// <summary>
        /// Initializes the library.
        /// </summary>
        /// <returns>The open status of the library.</returns>
        uint Initialize();

        /// <summary>
        /// Defines whether the library has an enabled ransomware specific feature.
        /// </summary>
        /// <returns>True if active regardless of ability to connect, otherwise false.</returns>
        bool IsScanningEnabled();

        /// <summary>
        /// Uninitializes the library.
        /// </summary>
        void Uninitialize();

        /// <summary>
        /// Prepares the library for a backup session.
        /// </summary>
        /// <param name="backupType">The type of the backup.</param>
        /// <param name="backupId">A generic backup identifier for the session.</param>
        void BackupSessionBegin(BackupType backupType, string backupId);

        /// <summary>
        /// Notifies the library that the backup session has completed.
        /// </summary>
        /// <param name="backupType">The type of the backup.</param>
        /// <param name="statistics">Some runtime details that may be used by integrations.</param>
        /// <param name="exception">Any exception that happened during the backup session.</param>
        void BackupSessionEnd(BackupType backupType, IBackupStatistics statistics, Exception exception);

        /// <summary>
        /// Requests a scan of a file from an Antivirus integration point.
        /// </summary>
        /// <param name="filePath">The full path to a file that should be scanned.</param>
        /// <param name="sb">A string builder that will contain the callback return value.</param>
        /// <param name="length">The length to allocate to the string builder.</param>
        /// <returns>True if the file is detected as infected with a virus during scan, otherwise false.</returns>
        bool ScanFile(string filePath, StringBuilder sb, uint length);

        /// <summary>
        /// Defines whether the library permits backups for a user, or uninstall of components.
        /// </summary>
        /// <param name="username">The username of the user, which should be uppercase. Null for service account</param>
        /// <returns>True if pending uninstallation or installation for any user, otherwise false.</returns>
        bool IsBackupAllowed(string username);

        /// <summary>
        /// Defines if the external library is enabled and can be used.
        /// </summary>
        /// <returns>true if the library should be used, otherwise false.</returns>
        bool IsAvailable();
    }
}

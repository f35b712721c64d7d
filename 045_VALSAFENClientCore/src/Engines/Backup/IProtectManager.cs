/*
 * Holds the set of protected files and folders as a Fileset and answers path membership questions.
 * Items are added per file or folder with a live-protect flag, removed one at a time, or replaced
 * wholesale by ApplyFileset. Live protect can also be turned off per item. The manager exposes
 * included dirs and files, exclusions, a protected-file count, a state-change event and an NBool
 * check state per path.
 */
using System;
using System.Collections.Generic;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Backup.FileSet;
using VALSAFEN.Client.Core.Engines.Backup.SmartScanner;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Engines.Backup
{
    public interface IProtectManager
    {
        Fileset GetFileset();

        IEnumerable<FilesetItem> EnumerateSubItems();

        IReadOnlyCollection<string> Exclusions { get; }

        int ProtectedFilesCount { get; }

        IReadOnlyCollection<string> IncludedDirs { get; }

        IReadOnlyCollection<string> IncludedFiles { get; }

        event ProtectManagerBase.ChangeStateEventHandler ChangeState;

        /// <summary>
        /// Both GetFiles and GetDirs default calcBackupsetSize to true.
        /// </summary>
        IReadOnlyCollection<BackupsetRepositoryItem> GetFiles(bool calcBackupsetSize = true);

        IReadOnlyCollection<BackupsetRepositoryItem> GetDirs(bool calcBackupsetSize = true);

        void Clear();

        void ApplyFileset(Fileset backupset);

        bool GetIsLiveProtectEnabled();

        /// <summary>
        /// Three overloads: one with no path, one under a folder path, and one under a folder path
        /// filtered by a FilesetItem predicate.
        /// </summary>
        bool HasFilesOrFolders();

        bool HasFilesOrFolders(string folderPath);

        bool HasFilesOrFolders(string folderPath, Func<FilesetItem, bool> predicate);

        /// <summary>
        /// IsLiveProtected, IsExplicitlyLiveProtected and IsUnderLiveProtectedFolder are separate
        /// members, so callers pick the one that matches their question.
        /// </summary>
        bool IsLiveProtected(string filePath);

        void AddProtectFile(string filePath, bool isLiveProtected);

        void AddProtectDir(string folderPath, bool isLiveProtected);

        void RemoveProtectItem(string folderPath);

        bool IsScanned(string filePath);

        bool IsExplicitlyLiveProtected(string filePath);

        bool IsProtected(string filePath);

        bool IsUnderLiveProtectedFolder(string filePath);

        void DisableLiveProtectDir(string folderPath);

        void DisableLiveProtectFile(string filePath);

        bool IsUnderProtectedFolder(string folderPath);

        /// <summary>
        /// Scanner settings are supplied through this call, since the factory's Create takes no
        /// arguments.
        /// </summary>
        void WithScannerSettings(SmartScannerSettings scannerSettings);

        /// <summary>
        /// Takes the backup set filter as an argument and returns the size as a long.
        /// </summary>
        long ScannedSize(string folderPath, IBackupsetFilter backupsetFilter);

        NBool GetCheckState(string path);
    }
}

/*
 * Wraps a Volume Shadow Copy backup session for a single writer, named by id and name. Preparation
 * goes through PreBackup and AddComponent, and CreateSnapshot covers a file list. Files are then
 * read through snapshot paths or streams. The session ends with SetBackupSucceeded and
 * FinishBackup, or with AbortBackup, and is disposed afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Alphaleonis.Win32.Vss;

namespace VALSAFEN.Client.Core.Engines.Backup.ShadowCopy
{
    public interface IVssBackup : IDisposable
    {
        Guid VssWriterId { get; }

        string VssWriterName { get; }

        void SetBackupSucceeded();

        bool FinishBackup();

        void AbortBackup();

        void CreateSnapshot(IEnumerable<string> filesList);

        void AddComponent(string componentName);

        void PreBackup(VssBackupType backupType);

        bool FileExists(string localPath);

        string GetFileSnapshotPath(string localPath);

        Stream OpenStream(string localPath);

        bool WriterExists(Guid id);

        bool WriterIsStable();

        IList<IVssWMComponent> GetComponents();
    }
}

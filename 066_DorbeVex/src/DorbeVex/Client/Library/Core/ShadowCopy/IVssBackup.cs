/*
 * Wraps a Volume Shadow Copy backup built on the AlphaVSS types. The members map onto the VSS
 * steps: prepare with AddComponent and PreBackup, take a snapshot for a file list, read files
 * through snapshot paths or streams, then finish with SetBackupSucceeded and FinishBackup, or else
 * AbortBackup. Writer checks report whether a writer exists and is stable.
 */
namespace DorbeVex.Client.Library.Core.ShadowCopy
{
    using Alphaleonis.Win32.Vss;
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// IDisposable, so the implementation is disposed once the backup has finished or been aborted.
    /// </summary>
    public interface IVssBackup : IDisposable
    {
        void SetBackupSucceeded();
        bool FinishBackup();
        void AbortBackup();
        void CreateSnapshot( IEnumerable<string> filesList );
        void AddComponent( string componentName );
        void PreBackup( VssBackupType backupType );
        bool FileExists( string localPath );
        string GetSnapshotPath( string localPath );
        Stream OpenStream( string localPath );
        bool WriterExists( Guid id );

        bool WriterIsStable();

        Guid VssWriterId { get; }
        string VssWriterName { get; }
        IList<IVssWMComponent> GetComponents();
    }
}

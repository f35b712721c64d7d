/*
 * Adds backup operations to IRemoteServer: protecting files by file info or by hash, getting an
 * upload path for a size, deleting and extracting files, fetching the encryption key, and checking
 * whether any files are already backed up.
 */
using System.Collections.Generic;
using VALSAFEN.Contracts.BackupServer;
using VALSAFEN.Contracts.BackupServer.RDSS;
using System.Security;

namespace DorbeVex.Client.Library.Web {
    public interface IBackupServer : IRemoteServer {

        IList<ProtectFileInfoResult> Protect ( IEnumerable<ProtectFileInfo> files );
        IList<ProtectByHashFileInfoResult> ProtectByHash ( IEnumerable<ProtectByHashFileInfo> infos );
		string GetUploadPath ( long size );
		bool DeleteFile ( string filePath );
        void ExtractFile(string filePath, long fileSize);
        SecureString GetEncKey();
        bool HasBackedUpFiles();
    }
}

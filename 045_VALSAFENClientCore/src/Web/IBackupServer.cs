using System.Collections.Generic;
using System.Security;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Contracts.BackupServer.RDSS;

namespace VALSAFEN.Client.Core.Web
{
    /// <summary>
    /// The backup service of an account (read off Impl/BackupServer).
    /// </summary>
    public interface IBackupServer : IRemoteServer
    {
        ICredentialsProvider CredentialsProvider { get; }
        IReadOnlyCollection<ProtectFileInfoResult> Protect(IReadOnlyCollection<ProtectFileInfo> files, WebExecutor executor);
        IReadOnlyCollection<ProtectByHashFileInfoResult> ProtectByHash(IReadOnlyCollection<ProtectByHashFileInfo> infos, WebExecutor executor);
        string GetUploadPath(long size, WebExecutor executor);
        bool DeleteFile(string filePath, WebExecutor executor);
        void ExtractFile(string filePath, long fileSize, WebExecutor executor);
        SecureString GetEncKey(WebExecutor executor);
        bool HasBackedUpFiles(WebExecutor executor);
        GetDirectUploadUrlResult GetDirectUploadUrls(int filesCount, UploadUrlType uploadUrlType, WebExecutor executor);
        GetMigrationArtifactUploadUrlResult GetMigrationArtifactUploadUrl(MigrationArtifactKind kind, VALSAFEN.Client.Core.Engines.Migration.MigrationDevice device, string keyId, long contentLength, WebExecutor executor);
        AwsTemporaryCredentialsInfo GetAwsTemporaryCredentials(WebExecutor executor, string sessionId);
    }
}

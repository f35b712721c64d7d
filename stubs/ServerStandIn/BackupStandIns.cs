// Stand-in for the vendor's backup server (FMS and RDSS services under /FMS/ and /RDSS/protect/ on the
// account's backup host): direct-upload URLs and package paths, file versions recorded by Protect and
// ProtectByHash, the encryption key, recovery data, file lists and versions, download metadata, and
// deletes of files and folders, migration artifact upload links, kept in the stand-in's store. Operations the client does not call are not supported.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel;
using VALSAFEN.Contracts.BackupServer.FMS.BackupDataService;
using VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService;
using VALSAFEN.Contracts.BackupServer.FMS.ProtectService;
using VALSAFEN.Contracts.BackupServer.RDSS;
using VALSAFEN.Contracts.Shared;
using FileInfo = VALSAFEN.Contracts.BackupServer.FMS.BackupDataService.FileInfo;

namespace VALSAFEN.Stubs.ServerStandIn
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ProcessStandIn : IProcess
    {
        private readonly StandIn _host;

        public ProcessStandIn(StandIn host)
        {
            _host = host;
        }

        public string getenckey(string username, string password, string token)
        {
            var account = _host.Store.SignIn(username, password, token);
            return account == null ? null : account.EncryptionKey;
        }


    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ParamlistStandIn : IParamlist
    {
        private readonly StandIn _host;

        public ParamlistStandIn(StandIn host)
        {
            _host = host;
        }

        /// <summary>
        /// The folder under the stand-in's data folder where this user's packages go.
        /// </summary>
        public GetPhysicalPathResult GetPhysicalPath(GetPhysicalPathRequest request)
        {
            if (_host.Store.SignIn(request.UserName, request.Password, request.Token) == null)
                return new GetPhysicalPathResult { Result = GetPhysicalPathResultEnum.InvalidUserNameOrPassword };
            var path = Path.Combine(_host.Store.Folder, "packages", request.UserName);
            Directory.CreateDirectory(path);
            return new GetPhysicalPathResult { Result = GetPhysicalPathResultEnum.Success, PhysicalPath = path };
        }

        /// <summary>
        /// One fresh server file name per file, each with a URL of this stand-in that takes its contents.
        /// </summary>
        public GetDirectUploadUrlResult GetDirectUploadUrl(GetDirectUploadUrlRequest request)
        {
            if (_host.Store.SignIn(request.UserName, request.Password, request.Token) == null)
                return new GetDirectUploadUrlResult { Result = GetDirectUploadUrlResultEnum.InvalidUserNameOrPassword };
            if (request.FilesCount < 0)
                return new GetDirectUploadUrlResult { Result = GetDirectUploadUrlResultEnum.InvalidInputParameters };
            var files = Enumerable.Range(0, request.FilesCount).Select(i => Guid.NewGuid().ToString("N"))
                .Select(name => new UploadFileInfo { ServerFileName = name, UploadUrl = _host.BlobUrl(name) }).ToList();
            return new GetDirectUploadUrlResult { Result = GetDirectUploadUrlResultEnum.Success, PhysicalPath = request.UserName, Files = files };
        }

        /// <summary>
        /// A form POST to a blob of this stand-in, named after the device and kind; recorded as a
        /// "MigrationArtifact" of the account. Over MaxMigrationArtifactLength it answers ArtifactTooLarge.
        /// </summary>
        public GetMigrationArtifactUploadUrlResult GetMigrationArtifactUploadUrl(GetMigrationArtifactUploadUrlRequest request)
        {
            if (_host.Store.SignIn(request.UserName, request.Password, request.Token) == null)
                return new GetMigrationArtifactUploadUrlResult { Result = GetMigrationArtifactUploadUrlResultEnum.InvalidUserNameOrPassword };
            if (string.IsNullOrEmpty(request.MigrationKeyId) || request.ContentLength < 0)
                return new GetMigrationArtifactUploadUrlResult { Result = GetMigrationArtifactUploadUrlResultEnum.InvalidInputParameters };
            if (request.ContentLength > _host.MaxMigrationArtifactLength)
                return new GetMigrationArtifactUploadUrlResult { Result = GetMigrationArtifactUploadUrlResultEnum.ArtifactTooLarge, MaxContentLength = _host.MaxMigrationArtifactLength };
            var name = "migration-" + request.InstallationId.ToString("N") + "-" + request.Kind;
            _host.Store.Record("MigrationArtifact", request.UserName, string.Join(" ", request.Kind, request.SystemName, request.MigrationKeyId, name));
            return new GetMigrationArtifactUploadUrlResult
            {
                Result = GetMigrationArtifactUploadUrlResultEnum.Success,
                ObjectName = name,
                Method = "POST",
                Url = _host.BlobUrl(name),
                FormFields = new List<UploadFormField> { new UploadFormField { Name = "key", Value = name } },
                MaxContentLength = _host.MaxMigrationArtifactLength,
                ExpiresUtc = DateTime.UtcNow.AddHours(1)
            };
        }

        /// <summary>
        /// Temporary keys for uploads straight to AWS storage, for an hour: the bucket is "blobs" with
        /// no key prefix, so a client pointed at this stand-in's blob port (path-style) puts each
        /// object where the blobs lie; the session goes on under the id given.
        /// </summary>
        public GetAwsTemporaryCredentialsResult GetAwsTemporaryCredentials(GetAwsTemporaryCredentialsRequest request)
        {
            if (_host.Store.SignIn(request.UserName, request.Password, request.Token) == null)
                return new GetAwsTemporaryCredentialsResult { Result = GetAwsTemporaryCredentialsResultEnum.InvalidUserNameOrPassword };
            return new GetAwsTemporaryCredentialsResult
            {
                Result = GetAwsTemporaryCredentialsResultEnum.Success,
                Credentials = new AwsTemporaryCredentialsInfo
                {
                    BucketName = "blobs", UploadPhysicalPath = request.UserName, Region = "us-east-1", ObjectKeyPrefix = string.Empty,
                    SessionId = request.SessionId ?? Guid.NewGuid().ToString("N").Substring(0, 24),
                    AccessKeyId = "STANDIN", SecretAccessKey = "STANDIN", SessionToken = "stand-in", ExpirationUtc = DateTime.UtcNow.AddHours(1)
                }
            };
        }

        public string GetPhyPath(string username, string strRegistryId) { throw new NotSupportedException(); }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ProtectSvcStandIn : IProtectSvc
    {
        private readonly StandIn _host;

        public ProtectSvcStandIn(StandIn host)
        {
            _host = host;
        }

        /// <summary>
        /// Records a new version of each file whose contents were uploaded under its server file name.
        /// </summary>
        public ProtectResult Protect(ProtectRequest request)
        {
            if (_host.Store.SignIn(request.UserName, request.Password, request.Token) == null)
                return new ProtectResult { Result = ProtectResultEnum.InvalidUserNameOrPassword };
            var results = (request.Files ?? new ProtectFileInfo[0]).Select(f =>
            {
                var blob = _host.Store.BlobPath(request.UserName, f.ServerFileName ?? string.Empty);
                if (string.IsNullOrEmpty(f.ServerFileName) || !File.Exists(blob))
                    return new ProtectFileInfoResult { Index = f.Index, Status = ProtectFileStatus.FileNotProperlyUploaded };
                long id = _host.AddVersion(request.UserName, request.SystemName, f.ClientFolderPath, f.ClientFileName,
                    f.ClientFileSize, f.ClientFileMofifyDateUtc, f.ClientFileHash, f.ServerFileName);
                return new ProtectFileInfoResult { Index = f.Index, Status = ProtectFileStatus.Success, BaselineId = id };
            }).ToArray();
            return new ProtectResult { Result = ProtectResultEnum.Success, Files = results };
        }

        /// <summary>
        /// A file whose hash the user already has stored gets a new version sharing those contents.
        /// </summary>
        public ProtectByHashResult ProtectByHash(ProtectByHashRequest request)
        {
            if (_host.Store.SignIn(request.UserName, request.Password, request.Token) == null)
                return new ProtectByHashResult { Result = ProtectResultEnum.InvalidUserNameOrPassword };
            var results = (request.Files ?? new ProtectByHashFileInfo[0]).Select(f =>
            {
                var same = _host.Store.Read(d => d.Files.Where(x => x.UserName == request.UserName)
                    .SelectMany(x => x.Versions).FirstOrDefault(v => !string.IsNullOrEmpty(f.ClientFileHash) && v.Hash == f.ClientFileHash));
                if (same == null)
                    return new ProtectByHashFileInfoResult { Index = f.Index, Status = ProtectByHashFileStatus.HashNotFound };
                long id = _host.AddVersion(request.UserName, request.SystemName, f.ClientFolderPath, f.ClientFileName,
                    f.ClientFileSize, f.ClientFileMofifyDateUtc, f.ClientFileHash, same.ServerFileName);
                return new ProtectByHashFileInfoResult { Index = f.Index, Status = ProtectByHashFileStatus.Protected, BaselineId = id, BaselineHash = same.Hash };
            }).ToArray();
            return new ProtectByHashResult { Result = ProtectResultEnum.Success, Files = results };
        }


    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ProtectServiceStandIn : IProtectService
    {
        private readonly StandIn _host;

        public ProtectServiceStandIn(StandIn host)
        {
            _host = host;
        }

        /// <summary>
        /// A package sent to the path GetPhysicalPath gave is accepted when it is there whole.
        /// </summary>
        public ResultCode PreparePackagedFilesForProtection(string userName, string password, string packagePath, long packageByteCount, string token)
        {
            if (_host.Store.SignIn(userName, password, token) == null)
                return ResultCode.InvalidToken;
            var file = new System.IO.FileInfo(packagePath ?? string.Empty);
            if (!file.Exists)
                return ResultCode.NotFound;
            return file.Length == packageByteCount ? ResultCode.Success : ResultCode.InvalidInputParameters;
        }


    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class BulkWebMethodsStandIn : IBulkWebMethods
    {
        private readonly StandIn _host;

        public BulkWebMethodsStandIn(StandIn host)
        {
            _host = host;
        }

        public deletePackage deletePackageFile(string argStrUsername, string argStrPassword, string argStrPathToPackage, out string strTraceOut, string token)
        {
            strTraceOut = string.Empty;
            if (_host.Store.SignIn(argStrUsername, argStrPassword, token) == null)
                return deletePackage.AuthFailed;
            if (!File.Exists(argStrPathToPackage ?? string.Empty))
                return deletePackage.PackageFileNotFound;
            File.Delete(argStrPathToPackage);
            return deletePackage.success;
        }

        public global::VALSAFEN.Contracts.BackupServer.RDSS.extractStatus PreparePackagedFilesForProtection(string username, string password, string packagePath, long packageByteCount, out string statusMsg, string token) { throw new NotSupportedException(); }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class BackupDataStandIn : IBackupDataService
    {
        private readonly StandIn _host;

        public BackupDataStandIn(StandIn host)
        {
            _host = host;
        }

        /// <summary>
        /// One record per file whose newest version came after the client's marks (deltaID, the
        /// highest version id it holds), oldest first, in the client's form:
        /// fileId?versionId?\\folder\\name?date?size KB?system?fileMark?versionMark?, where the marks
        /// (the highest file and version ids of the batch) are what the client pages by next.
        /// </summary>
        public ResultCode GetRecoveryData(long fileListID, long deltaID, string userName, int maxRowCount, out string[] recoveryData, out string errorMessage, string password, string token)
        {
            errorMessage = string.Empty;
            recoveryData = null;
            if (_host.Store.SignIn(userName, password, token) == null)
                return ResultCode.InvalidToken;
            var batch = _host.Store.Read(d => d.Files
                .Where(f => f.UserName == userName && !f.Deleted && f.Versions.Last().VersionId > deltaID)
                .OrderBy(f => f.Versions.Last().VersionId)
                .Take(maxRowCount > 0 ? maxRowCount : int.MaxValue)
                .ToList());
            string marks = batch.Count == 0 ? null : batch.Max(f => f.FileId) + "?" + batch.Max(f => f.Versions.Last().VersionId) + "?";
            recoveryData = batch.Select(f =>
                {
                    var v = f.Versions.Last();
                    return string.Join("?", f.FileId, v.VersionId, Path.DirectorySeparatorChar + Path.Combine(f.FolderPath ?? "", f.FileName),
                        v.ModifyDateUtc.ToString(CultureInfo.InvariantCulture), (v.Size / 1024) + " KB", f.SystemName, marks);
                }).ToArray();
            return ResultCode.Success;
        }

        public MethodResult GetAccountSystems2(string userName, string password, out SystemInfo[] systems, string token, string clientIp)
        {
            systems = null;
            if (_host.Store.SignIn(userName, password, token) == null)
                return new MethodResult { Result = (int)ResultCode.InvalidToken };
            systems = _host.Store.Read(d => d.Files.Where(f => f.UserName == userName && !f.Deleted)
                .Select(f => f.SystemName).Distinct().Select(s => new SystemInfo { SystemName = s }).ToArray());
            return new MethodResult { Result = (int)ResultCode.Success };
        }

        /// <summary>
        /// The folders and files right under path, folders first, by name.
        /// </summary>
        public MethodResult GetAccountFilesAndFolders2(string userName, string password, string systemName, string path, SortField sortField, SortDirection sortDirection, int startIndex, int pageSize, out int totalCount, out FileInfo[] items, string token, string clientIp)
        {
            totalCount = 0;
            items = null;
            if (_host.Store.SignIn(userName, password, token) == null)
                return new MethodResult { Result = (int)ResultCode.InvalidToken };
            string folder = StandIn.TrimFolder(path);
            var all = _host.Store.Read(d => d.Files.Where(f => f.UserName == userName && !f.Deleted && f.SystemName == systemName).ToList());
            var folders = all.Select(f => StandIn.TrimFolder(f.FolderPath))
                .Where(p => p.Length > folder.Length && (folder.Length == 0 || p.StartsWith(folder + Path.DirectorySeparatorChar)))
                .Select(p => p.Substring(folder.Length).TrimStart(Path.DirectorySeparatorChar).Split(Path.DirectorySeparatorChar)[0])
                .Distinct().OrderBy(n => n)
                .Select(n => new FileInfo { Type = FileItemType.Folder, Name = n, SystemName = systemName, Path = Path.Combine(folder, n) });
            var files = all.Where(f => StandIn.TrimFolder(f.FolderPath) == folder).OrderBy(f => f.FileName).Select(f => new FileInfo
            {
                Type = FileItemType.File, FileID = f.FileId, Name = f.FileName, FileSize = f.Versions.Last().Size,
                SystemName = systemName, Path = f.FolderPath, BackupDate = f.Versions.Last().BackupDate,
                DeltaDetailsID = f.Versions.Last().VersionId, ClientFileHash = f.Versions.Last().Hash,
                FileModifyDate = f.Versions.Last().ModifyDateUtc
            });
            var list = folders.Concat(files).ToList();
            totalCount = list.Count;
            items = list.Skip(Math.Max(startIndex, 0)).Take(pageSize > 0 ? pageSize : int.MaxValue).ToArray();
            return new MethodResult { Result = (int)ResultCode.Success };
        }

        /// <summary>
        /// Newest version first; sizes in KB as the client reads them.
        /// </summary>
        public MethodResult GetFileVersions2(string userName, string password, long fileID, out FileVersion[] fileVersions, string token, string clientIp)
        {
            fileVersions = null;
            if (_host.Store.SignIn(userName, password, token) == null)
                return new MethodResult { Result = (int)ResultCode.InvalidToken };
            var file = _host.Store.Read(d => d.Files.FirstOrDefault(f => f.UserName == userName && f.FileId == fileID && !f.Deleted));
            if (file == null)
                return new MethodResult { Result = (int)ResultCode.InvalidFileID };
            fileVersions = file.Versions.AsEnumerable().Reverse().Select(v => new FileVersion
            {
                FileListID = file.FileId, FileDetailsID = file.FileId, FileVersionID = v.VersionId, DeltaDetailsID = v.VersionId,
                VersionDate = v.ModifyDateUtc, BackupDate = v.BackupDate, Size = (v.Size + 1023) / 1024
            }).ToArray();
            return new MethodResult { Result = (int)ResultCode.Success };
        }

        /// <summary>
        /// Every upload is kept here, so no file is asked for again.
        /// </summary>
        public GetReuploadFilesResult GetReuploadFiles(GetReuploadFilesRequest request)
        {
            if (_host.Store.SignIn(request.UserName, null, request.Token) == null)
                return new GetReuploadFilesResult { Result = GetReuploadFilesResultEnum.InvalidToken, Files = new List<ReuploadFileInfo>() };
            return new GetReuploadFilesResult { Result = GetReuploadFilesResultEnum.Success, Files = new List<ReuploadFileInfo>() };
        }

        public global::VALSAFEN.Contracts.Shared.MethodResult GetAccountFolders(string userName, string password, string systemName, string path, out global::VALSAFEN.Contracts.BackupServer.FMS.BackupDataService.FolderInfo[] folders, string token, string clientIp) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.Shared.MethodResult SearchFiles2(string userName, string password, string systemName, string path, bool searchInSubfolders, string fileName, global::VALSAFEN.Contracts.BackupServer.FMS.BackupDataService.SortField sortField, global::VALSAFEN.Contracts.BackupServer.FMS.BackupDataService.SortDirection sortDirection, int startIndex, int pageSize, out int totalCount, out global::VALSAFEN.Contracts.BackupServer.FMS.BackupDataService.FileInfo[] items, string token, string clientIp) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.Shared.MethodResult SearchFilesEx(string userName, string password, string systemName, string path, bool searchInSubfolders, string fileName, string fileTypes, long? fileSizeInKbFrom, long? fileSizeInKbTo, global::System.DateTime? backupDateFrom, global::System.DateTime? backupDateTo, global::VALSAFEN.Contracts.BackupServer.FMS.BackupDataService.SortField sortField, global::VALSAFEN.Contracts.BackupServer.FMS.BackupDataService.SortDirection sortDirection, int startIndex, int pageSize, out int totalCount, out global::VALSAFEN.Contracts.BackupServer.FMS.BackupDataService.FileInfo[] items, string token, string clientIp) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.Shared.MethodResult GetVersionInfo(string userName, string password, long fileID, long fileVersionID, out global::VALSAFEN.Contracts.BackupServer.FMS.BackupDataService.FileInfo fileInfo, string token, string clientIp) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.Shared.MethodResult GetAccountShares2(string userName, string password, out global::VALSAFEN.Contracts.BackupServer.FMS.RecoveryService.ShareInfo[] shares, string token) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.Shared.MethodResult GetFolderSize(string userName, string password, string systemName, string path, out long folderSizeInKB, out int fileCount, string token) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.BackupServer.FMS.BackupDataService.AuditLogs.AuditLogResponce GetAuditLogs(global::VALSAFEN.Contracts.BackupServer.FMS.BackupDataService.AuditLogs.AuditLogRequest request) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.BackupServer.FMS.BackupDataService.GetAccountUsedSpaceBySystemResult GetAccountUsedSpaceBySystem(global::VALSAFEN.Contracts.BackupServer.FMS.BackupDataService.GetAccountUsedSpaceBySystemRequest request) { throw new NotSupportedException(); }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ClientBackupStandIn : IClientBackupService
    {
        private readonly StandIn _host;
        private readonly Dictionary<Guid, List<DeleteFoldersItemResult>> _folderDeletes = new Dictionary<Guid, List<DeleteFoldersItemResult>>();

        public ClientBackupStandIn(StandIn host)
        {
            _host = host;
        }

        /// <summary>
        /// Marks the named files deleted; the ones that were there come back as ExistingItems.
        /// </summary>
        public DeleteFilesResult DeleteFiles(DeleteFilesRequest request)
        {
            if (_host.Store.SignIn(request.UserName, request.Password, request.Token) == null)
                return new DeleteFilesResult { Result = new MethodResult { Result = (int)ResultCode.InvalidToken } };
            var existing = _host.Store.Change(d => (request.DeleteFileByPathItems ?? new DeleteFileByPathItem[0]).Where(item =>
            {
                var files = d.Files.Where(f => f.UserName == request.UserName && !f.Deleted && f.SystemName == request.SystemName
                    && StandIn.TrimFolder(f.FolderPath) == StandIn.TrimFolder(item.ClientFolderPath) && f.FileName == item.ClientFileName).ToList();
                files.ForEach(f => f.Deleted = true);
                return files.Count > 0;
            }).ToArray());
            return new DeleteFilesResult { Result = new MethodResult { Result = (int)ResultCode.Success }, ExistingItems = existing };
        }

        /// <summary>
        /// Private-storage cleanup: the deleted files whose stored blobs are still there, each with a
        /// URL that deletes its blob (all in one batch; no pointers).
        /// </summary>
        public GetFilesToDeleteOnPrivateStorageResult GetFilesToDeleteOnPrivateStorage(GetFilesToDeleteOnPrivateStorageRequest request)
        {
            if (_host.Store.SignIn(request.UserName, request.Password, request.Token) == null)
                return new GetFilesToDeleteOnPrivateStorageResult { Result = new MethodResult { Result = (int)ResultCode.InvalidToken } };
            var files = _host.Store.Read(d => d.Files.Where(f => f.UserName == request.UserName && f.Deleted)
                .SelectMany(f => f.Versions.Select(v => new PrivateStorageFileToDelete
                {
                    FileId = BitConverter.GetBytes(f.FileId),
                    FileDeleteSignedUrl = _host.BlobUrl(v.ServerFileName)
                })).ToArray());
            return new GetFilesToDeleteOnPrivateStorageResult { Result = new MethodResult { Result = (int)ResultCode.Success }, FilesToDelete = files };
        }

        /// <summary>
        /// The confirmed files lose their versions, so they are not listed again.
        /// </summary>
        public ConfirmPrivateStorageFileDeletionResult ConfirmPrivateStorageFilesDeletion(ConfirmPrivateStorageFileDeletionRequest request)
        {
            if (_host.Store.SignIn(request.UserName, request.Password, request.Token) == null)
                return new ConfirmPrivateStorageFileDeletionResult { Result = new MethodResult { Result = (int)ResultCode.InvalidToken } };
            var ids = (request.DeletionResults ?? new PrivateStorageFileDeletionConfirmed[0]).Select(r => BitConverter.ToInt64(r.FileId, 0)).ToList();
            _host.Store.Change(d =>
            {
                d.Files.Where(f => f.UserName == request.UserName && ids.Contains(f.FileId)).ToList().ForEach(f => f.Versions.Clear());
                return ids.Count;
            });
            return new ConfirmPrivateStorageFileDeletionResult { Result = new MethodResult { Result = (int)ResultCode.Success } };
        }

        /// <summary>
        /// Marks every file in the named folders and below deleted at once; the process's outcome
        /// (one item per folder, with the files it removed) is kept for CheckDeleteFolders.
        /// </summary>
        public BeginDeleteFoldersResult BeginDeleteFolders(BeginDeleteFoldersRequest request)
        {
            if (_host.Store.SignIn(request.UserName, request.Password, request.Token) == null)
                return new BeginDeleteFoldersResult { MethodResult = new MethodResult { Result = (int)ResultCode.InvalidToken } };
            var items = _host.Store.Change(d => (request.FolderPaths ?? new string[0]).Select(folder =>
            {
                string trimmed = StandIn.TrimFolder(folder);
                var files = d.Files.Where(f => f.UserName == request.UserName && !f.Deleted && f.SystemName == request.SystemName
                    && (StandIn.TrimFolder(f.FolderPath) == trimmed || StandIn.TrimFolder(f.FolderPath).StartsWith(trimmed + "\\", StringComparison.Ordinal)
                        || StandIn.TrimFolder(f.FolderPath).StartsWith(trimmed + "/", StringComparison.Ordinal))).ToList();
                files.ForEach(f => f.Deleted = true);
                return new DeleteFoldersItemResult { FolderPath = folder, RemovedFileCount = files.Count, DeleteFolderResult = CheckDeleteFolderResult.DeleteFolderSuccess };
            }).ToList());
            var process = Guid.NewGuid();
            lock (_folderDeletes)
                _folderDeletes[process] = items;
            return new BeginDeleteFoldersResult { MethodResult = new MethodResult { Result = (int)ResultCode.Success }, ProcessGuid = process };
        }

        /// <summary>
        /// A folder delete is done when it begins, so every known process answers completed.
        /// </summary>
        public CheckDeleteFoldersResult CheckDeleteFolders(CheckDeleteFoldersRequest request)
        {
            if (_host.Store.SignIn(request.UserName, request.Password, request.Token) == null)
                return new CheckDeleteFoldersResult { MethodResult = new MethodResult { Result = (int)ResultCode.InvalidToken } };
            List<DeleteFoldersItemResult> items;
            lock (_folderDeletes)
                if (!_folderDeletes.TryGetValue(request.ProcessGuid, out items))
                    return new CheckDeleteFoldersResult { MethodResult = new MethodResult { Result = (int)ResultCode.UnexpectedError } };
            return new CheckDeleteFoldersResult { MethodResult = new MethodResult { Result = (int)ResultCode.Success }, ProcessIsCompleted = true, CheckDeleteFoldersItemResults = items };
        }

        public global::VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService.BeginCancelDeleteFoldersResult BeginCancelDeleteFolders(global::VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService.BeginCancelDeleteFoldersRequest beginCancelDeleteFoldersRequest) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService.DeleteFileResult DeleteFile(global::VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService.DeleteFileRequest request) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService.ReplicateDeleteFilesResult ReplicateDeleteFiles(global::VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService.ReplicateDeleteFilesRequest request) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService.QueueCleanupJobResult QueueCleanupJob(global::VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService.QueueCleanupJobRequest request) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService.GetCleanupQueueResult GetCleanupQueue(global::VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService.GetCleanupQueueRequest request) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService.RestoreDeletedFilesResult RestoreDeletedFiles(global::VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService.RestoreDeletedFilesResultRequest request) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService.CheckStateRestoreDeletedFilesResult CheckStateRestoreDeletedFiles(global::VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService.CheckStateRestoreDeletedFilesRequest request) { throw new NotSupportedException(); }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class UtilitiesStandIn : IUtilities
    {
        private readonly StandIn _host;

        public UtilitiesStandIn(StandIn host)
        {
            _host = host;
        }

        /// <summary>
        /// Marks deleted the files with these ids.
        /// </summary>
        public bool DeleteFilesInBulk(string[] vbkpk, string uname, string password, string token, string clientIp)
        {
            if (_host.Store.SignIn(uname, password, token) == null)
                return false;
            var ids = new HashSet<string>(vbkpk ?? new string[0]);
            _host.Store.Change(d =>
            {
                d.Files.Where(f => f.UserName == uname && ids.Contains(f.FileId.ToString())).ToList().ForEach(f => f.Deleted = true);
                return 0;
            });
            return true;
        }

        /// <summary>
        /// Each input is [FDLIST]{fileId}?[DELT]{versionId} (or ?-1 for the newest version); the answer
        /// points at this stand-in's download address for that version's contents.
        /// </summary>
        public Recovery[] getMetaDataAboutFilesToRecover(ArrayOfString strarrInp, string timeofrecovery, string uname, string password, out string errorMessage, string token, bool useReplicaData, bool useDirectDownloadUrl)
        {
            errorMessage = string.Empty;
            if (_host.Store.SignIn(uname, password, token) == null)
            {
                errorMessage = "Invalid user name or password";
                return null;
            }
            var result = new List<Recovery>();
            foreach (string input in strarrInp ?? new ArrayOfString())
            {
                var parts = (input ?? string.Empty).Split('?');
                long fileId, versionId;
                // The client sends its recovery database's ids as they are: with the FDLIST prefix
                // or plain.
                if (parts.Length != 2 || !long.TryParse(parts[0].StartsWith("FDLIST") ? parts[0].Substring(6) : parts[0], out fileId)
                    || !long.TryParse(parts[1].StartsWith("DELT") ? parts[1].Substring(4) : parts[1], out versionId))
                {
                    errorMessage = "Invalid input " + input;
                    return null;
                }
                var file = _host.Store.Read(d => d.Files.FirstOrDefault(f => f.UserName == uname && f.FileId == fileId && !f.Deleted));
                var version = file == null ? null : versionId > 0 ? file.Versions.FirstOrDefault(v => v.VersionId == versionId) : file.Versions.Last();
                if (version == null)
                {
                    errorMessage = "File not found " + input;
                    return null;
                }
                // The client reads the file's whole path there (its folder and name as sent at backup time).
                string clientPath = Path.Combine(file.FolderPath ?? string.Empty, file.FileName);
                result.Add(new Recovery
                {
                    DownLoadPath = _host.DownloadUrl,
                    VSystemName = file.SystemName,
                    FileName = clientPath,
                    FileIdAndDeltaId = file.FileId + "_" + version.VersionId,
                    AdditionalInfo = new[]
                    {
                        new _RecoveryInfo
                        {
                            VListPK = file.FileId.ToString(), DeltaPK = version.VersionId.ToString(), ServerFileName = version.ServerFileName,
                            ClientFileName = clientPath, DownloadUrl = _host.BlobUrl(version.ServerFileName)
                        }
                    }
                });
            }
            return result.ToArray();
        }

        public global::System.IAsyncResult BegingetMetaDataAboutFilesToRecover(global::VALSAFEN.Contracts.BackupServer.RDSS.ArrayOfString strarrInp, string timeofrecovery, string uname, string password, string token, bool useReplicaData, bool useDirectDownloadUrl, global::System.AsyncCallback callback, object asyncState) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.BackupServer.RDSS.Recovery[] EndgetMetaDataAboutFilesToRecover(out string errorMessage, global::System.IAsyncResult asyncResult) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.BackupServer.RDSS.Recovery[] GetMetaDataAboutFilesToRecoverByFileName(global::VALSAFEN.Contracts.BackupServer.RDSS.GetMetaDataAboutFilesToRecoverByFileNameRequest request) { throw new NotSupportedException(); }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class RecoverStandIn : IRecover
    {
        private readonly StandIn _host;

        public RecoverStandIn(StandIn host)
        {
            _host = host;
        }

        /// <summary>
        /// Deletions are numbered by the deleted file's id: the highest id among the account's
        /// deleted files, 0 when none is deleted.
        /// </summary>
        public GetMaxDeletedFileIdResult GetMaxDeletedFileId(GetMaxDeletedFileIdRequest request)
        {
            if (_host.Store.SignIn(request.UserName, request.Password, request.Token) == null)
                return new GetMaxDeletedFileIdResult { Result = new MethodResult { Result = (int)ResultCode.InvalidToken } };
            var max = _host.Store.Read(d => d.Files.Where(f => f.UserName == request.UserName && f.Deleted).Select(f => f.FileId).DefaultIfEmpty(0).Max());
            return new GetMaxDeletedFileIdResult { Result = new MethodResult { Result = (int)ResultCode.Success }, MaxDeletedFileId = max };
        }

        /// <summary>
        /// The ids of the account's deleted files after the start id, in order, one page; the
        /// highest id of the page is the next start.
        /// </summary>
        public GetDeletedListPagedResult GetDeletedListPaged(GetDeletedListPagedRequest request)
        {
            if (_host.Store.SignIn(request.UserName, request.Password, request.Token) == null)
                return new GetDeletedListPagedResult { Result = new MethodResult { Result = (int)ResultCode.InvalidToken }, DeletedFilesIds = new List<string>() };
            var ids = _host.Store.Read(d => d.Files.Where(f => f.UserName == request.UserName && f.Deleted && f.FileId > request.DeletedFileDetailsStartId)
                .Select(f => f.FileId).OrderBy(id => id).Take((int)Math.Max(1, request.PageSize)).ToList());
            return new GetDeletedListPagedResult
            {
                Result = new MethodResult { Result = (int)ResultCode.Success },
                DeletedFilesIds = ids.Select(id => id.ToString(CultureInfo.InvariantCulture)).ToList(),
                MaxDeletedFileDetailsId = ids.Count > 0 ? ids.Last() : request.DeletedFileDetailsStartId
            };
        }
        public global::VALSAFEN.Contracts.BackupServer.RDSS.GetDeletedFilesListPagedResult GetDeletedFilesListPaged(global::VALSAFEN.Contracts.BackupServer.RDSS.GetDeletedFilesListPagedRequest request) { throw new NotSupportedException(); }
        public bool GetDeletedList2(long argLngId, string argStrUsernme, out string[] arrStrDeletedListData, out string argOutStrErrorDesc, out string argOutStrTrace, string password, string token) { throw new NotSupportedException(); }
    }
}

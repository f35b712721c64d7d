/*
 * Wraps the remote calls used to list, search, inspect and delete backed-up files for the current
 * account. Each method opens a service channel through Web.Init and runs the call inside
 * AuthHelper.CallWithTokenRenew, handing it the shared credentials provider. Most methods then
 * turn a result code other than OK into ServerBadResponseException. Methods that take a
 * CancellationToken register it to abort their channel and check it again after the call; the
 * unpaged SearchFiles does this through its paged overload. Paged reads loop in pages of 50, and
 * folder deletion starts a server-side process and then polls it with a growing pause.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Contracts.BackupServer.FMS.BackupDataService;
using VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService;
using VALSAFEN.Contracts.Shared;
using VALSAFEN.Contracts.BackupServer.RDSS;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Items;

namespace VALSAFEN.Client.Core
{
    /// <summary>
    /// The only instance state is the credentials provider plus whatever RemoteServer holds; no
    /// call keeps data between invocations.
    /// </summary>
    public class RecoverServer : RemoteServer, IRecoverServer
    {
        /// <summary>
        /// Every remote call passes this provider to AuthHelper.CallWithTokenRenew, and the lambdas
        /// read login and token from the provider instance that helper hands them.
        /// </summary>
        private readonly ICredentialsProvider _credentialsProvider;

        /// <summary>
        /// The base class receives the provider's Credentials value at construction, while this
        /// class keeps the provider itself for later calls.
        /// </summary>
        public RecoverServer(ICredentialsProvider credentialsProvider, IWebBinding web = null)
            : base(credentialsProvider.Credentials, web)
        {
            _credentialsProvider = credentialsProvider;
        }

        public ICredentialsProvider CredentialsProvider
        {
            get
            {
                return _credentialsProvider;
            }
        }

        /// <summary>
        /// Reports the server name held by the web binding rather than a value stored in this
        /// class.
        /// </summary>
        public override string ServerName
        {
            get
            {
                return Web.PelnotiaServerName;
            }
        }

        /// <summary>
        /// Fetches one page of deleted files for the machine named in info, continuing after the
        /// last id and deletion date recorded in cloudDeletedFileInfo. This method takes no
        /// cancellation token, so the call cannot be aborted from outside.
        /// </summary>
        public GetDeletedFilesListPagedResult RequestNextPage(CloudDeletedFileInfo cloudDeletedFileInfo, IAppInfo info, long pageSize)
        {
            Log.Info("Requesting next page for GetDeletedList.");
            using (var service = Web.Init<IRecover>(10))
            {
                // The page position comes from the last id and date the caller carries over, so
                // the caller must update cloudDeletedFileInfo between calls to move forward.
                var request = new GetDeletedFilesListPagedRequest
                {
                    PageSize = pageSize,
                    SystemName = info.ComputerName,
                    LastIid = cloudDeletedFileInfo.CloudDeletedLastId,
                    LastDeletedDate = cloudDeletedFileInfo.CloudDeletedLastDate
                };

                // Login and token are written into the request inside the lambda, so each
                // invocation stamps the request with the values the provider holds at that moment.
                GetDeletedFilesListPagedResult getDeleteFileResult =
                    AuthHelper.CallWithTokenRenew(cp =>
                    {
                        request.UserName = cp.Login;
                        request.Token = cp.AuthToken;
                        var res = service.Channel.GetDeletedFilesListPaged(request);
                        (res.Result).ThrowIfInvalidToken();
                        return res;
                    }
                    , CredentialsProvider, "RequestNextPage"
                    );
                // An invalid token is rejected inside the lambda; any other non-OK code reaches
                // this check and is raised with the result's description.
                if (getDeleteFileResult.Result.ResultCode != ResultCode.OK)
                {
                    Log.Error("Server response={0}", getDeleteFileResult.Result.Message);
                    throw new ServerBadResponseException(getDeleteFileResult.Result.Description());
                }
                return getDeleteFileResult;
            }
        }

        /// <summary>
        /// Asks the server for recovery metadata about the given file names, sending the current
        /// local time as a formatted string. Unlike the other calls, failure is detected by a null
        /// result, not by a result code.
        /// </summary>
        public Contracts.BackupServer.RDSS.Recovery[] GetMetadataAboutFilesToRecover(string[] strarrInp, CancellationToken cToken)
        {
            Contracts.BackupServer.RDSS.Recovery[] recoveryData = null;
            if(Log.IsInfoEnabled)
                Log.Info("GetMetadataAboutFilesToRecover(...) for [{0}]", CredentialsProvider.Login);
            // The registration is disposed before the channel, so a cancellation after the using
            // block ends no longer aborts anything.
            using (var service = Web.Init<IUtilities>(10))
            using (cToken.Register(() => service.Abort()))
            {
                string errorMessage = "";
                // The server call takes an ArrayOfString, so the input array is copied into one; a
                // null strarrInp reaches AddRange unchecked.
                ArrayOfString strarr = new ArrayOfString();
                strarr.AddRange(strarrInp);

                recoveryData = AuthHelper.CallWithTokenRenew(cp =>
                {
                     // Quoting '/' and ':' makes them literal, so the string always reads
                     // month/day/year hour:minute:second with these separators whatever the
                     // current culture's date separator.
                     var res = service.Channel.getMetaDataAboutFilesToRecover(strarr, DateTime.Now.ToString("MM'/'dd'/'yyyy' 'HH':'mm':'ss"), cp.Login, null, out errorMessage, cp.AuthToken, false, true);
                     // errorMessage is an out value captured from the enclosing scope; it is
                     // inspected for a password error here and reused as the exception text below.
                     AuthHelper.ThrowIfInvalidPasswordError(errorMessage);
                     return res;
                }, CredentialsProvider, "GetMetadataAboutFilesToRecover");

                // If the abort registered above fires, this turns a cancelled operation into
                // OperationCanceledException before the result is examined.
                cToken.ThrowIfCancellationRequested();

                if (recoveryData == null)
                {
                    Log.Error("Server response={0}", errorMessage);
                    throw new ServerBadResponseException(errorMessage);
                }
            }
            if(Log.IsInfoEnabled)
                Log.Info("ok");
            return recoveryData;
        }

        /// <summary>
        /// Deletes files by folder path and file name on the named system and returns how many
        /// entries the server listed in ExistingItems, or 0 when it sends none. An empty system
        /// name or a null sequence is rejected before any call.
        /// </summary>
        public int DeleteFiles(string system, IEnumerable<DeleteFileInfo> deleteFiles, CancellationToken cToken)
        {
            if (string.IsNullOrEmpty(system)) throw new ArgumentNullException("system");
            if (deleteFiles == null) throw new ArgumentNullException("deleteFiles");

            if (Log.IsInfoEnabled)
                Log.Info("DeleteFiles(...) for [{0}]", CredentialsProvider.Login);

            using (var service = Web.Init<IClientBackupService>(10))
            using (cToken.Register(() => service.Abort()))
            {
                var request = new DeleteFilesRequest();
                request.SystemName = system;

                // ToArray enumerates deleteFiles once, so a lazy sequence is not evaluated again
                // if the lambda below runs more than once.
                request.DeleteFileByPathItems = deleteFiles.Select(it => new DeleteFileByPathItem
                {
                    ClientFileName = it.FileName,
                    ClientFolderPath = it.FolderPath,
                }).ToArray();

                DeleteFilesResult res = AuthHelper.CallWithTokenRenew(cp =>
                {
                    request.UserName = cp.Login;
                    request.Token = cp.AuthToken;
                    var resx = service.Channel.DeleteFiles(request);
                    (resx.Result).ThrowIfInvalidToken();
                    return resx;
                }, CredentialsProvider, "DeleteFiles");

                cToken.ThrowIfCancellationRequested();

                if (res.Result.ResultCode != ResultCode.OK)
                {
                    Log.Error("Server response={0}", res.Result.Message);
                    throw new ServerBadResponseException(res.Result.Description());
                }

                if (Log.IsInfoEnabled)
                    Log.Info("ok");

                // A null ExistingItems is counted as zero rather than raising an error.
                return res.ExistingItems == null ? 0 : res.ExistingItems.Count();
            }
        }

        /// <summary>
        /// Deletes a single file identified by its server-side details id; nothing is returned and
        /// a non-OK code raises ServerBadResponseException.
        /// </summary>
        public void DeleteFile(long fileID, CancellationToken cToken)
        {
            if (Log.IsInfoEnabled)
                Log.Info("DeleteFile(...) for [{0}]", CredentialsProvider.Login);

            using (var service = Web.Init<IClientBackupService>(10))
            using (cToken.Register(() => service.Abort()))
            {
                var request = new DeleteFileRequest();
                request.FileDetailsID = fileID;

                DeleteFileResult res  = AuthHelper.CallWithTokenRenew(cp =>
                {
                    request.UserName = CredentialsProvider.Login;
                    request.Token = cp.AuthToken;
                    var resx = service.Channel.DeleteFile(request);
                    Log.Debug("Web method DeleteFile retuned code {0}", resx.Result.ResultCode);
                    (resx.Result.ResultCode).ThrowIfInvalidToken();
                    return resx;
                }, CredentialsProvider, "DeleteFile");

                cToken.ThrowIfCancellationRequested();

                if (res.Result.ResultCode != ResultCode.OK)
                {
                    Log.Error("Server response={0}", res.Result.Message);
                    throw new ServerBadResponseException(res.Result.Description());
                }
            }
            if(Log.IsInfoEnabled)
                Log.Info("ok");
        }

        /// <summary>
        /// Deletes folders in two phases: BeginDeleteFolders starts a server process identified by
        /// ProcessGuid, and CheckDeleteFolders is polled until that process reports completion.
        /// Completion alone does not mean success; every folder's item result must be Success.
        /// </summary>
        public void DeleteFolders(string system, string[] folders, CancellationToken cToken)
        {
            if (Log.IsInfoEnabled)
                Log.Info("DeleteFolders(...) for [{0}]", CredentialsProvider.Login);

            using (var service = Web.Init<IClientBackupService>(10))
            using (cToken.Register(() => service.Abort()))
            {
                var request = new BeginDeleteFoldersRequest();
                request.FolderPaths = folders;
                request.SystemName = system;

                // Only the start of the process is checked here; the folders are deleted on the
                // server while the loop below waits.
                BeginDeleteFoldersResult beginResult = AuthHelper.CallWithTokenRenew(cp =>
                {
                    request.UserName = cp.Login;
                    request.Token = cp.AuthToken;
                    var res = service.Channel.BeginDeleteFolders(request);
                    (res.MethodResult).ThrowIfInvalidToken();
                    return res;
                }, CredentialsProvider, "DeleteFolders");

                if (beginResult.MethodResult.ResultCode != ResultCode.OK)
                {
                    Log.Error("Server response={0}", beginResult.MethodResult.Message);
                    throw new ServerBadResponseException(beginResult.MethodResult.Description());
                }

                // Each wait lasts the current pause, which then grows by 2000 ms up to 10000 ms:
                // the waits are 500, 2500, 4500, 6500, 8500, then 10000 for every later poll.
                int pause = 500;

                CheckDeleteFoldersResult checkDeleteFoldersResult;

                do
                {
                    // The sleep does not observe the token; cancellation reaches this loop only
                    // through the channel abort registered above.
                    Thread.Sleep(pause);
                    pause = Math.Min(pause + 2000, 10000);

                    // Each poll builds a fresh check request carrying the same ProcessGuid
                    // returned by the begin call.
                    var checkRequest = new CheckDeleteFoldersRequest();
                    checkRequest.ProcessGuid = beginResult.ProcessGuid;

                    checkDeleteFoldersResult = AuthHelper.CallWithTokenRenew(cp =>
                    {
                        checkRequest.UserName = CredentialsProvider.Login;
                        checkRequest.Token = CredentialsProvider.AuthToken;
                        var res = service.Channel.CheckDeleteFolders(checkRequest);
                        Log.Debug("Check delete folders web method returned code {0}", res.MethodResult);
                        (res.MethodResult).ThrowIfInvalidToken();
                        return res;
                    }, CredentialsProvider, "DeleteFolders");

                    if (checkDeleteFoldersResult.MethodResult.ResultCode != (ResultCode.OK))
                    {
                        Log.Error("Server response={0}", checkDeleteFoldersResult.MethodResult.Message);
                        throw new ServerBadResponseException(checkDeleteFoldersResult.MethodResult.Description());
                    }

                    // A server-side cancellation ends the wait with VALSAFENException instead of
                    // polling on.
                    if (checkDeleteFoldersResult.ProcessIsCancelled)
                    {
                        Log.Info("Delete folders cancelled");
                        throw new VALSAFENException("Delete folders cancelled");
                    }
                }
                while (!checkDeleteFoldersResult.ProcessIsCompleted);

                Log.Info("Delete folders completed");

                // Once the process completes, a single folder whose result is anything other than
                // Success fails the whole call, although other folders may already be gone.
                if(checkDeleteFoldersResult.CheckDeleteFoldersItemResults.Any(v => v.DeleteFolderResult != CheckDeleteFolderResult.Success))
                {
                    Log.Error("Not all folders deleted");
                    throw new VALSAFENException("Not all folders deleted");
                }
            }

            if(Log.IsInfoEnabled)
                Log.Info("ok");
        }

        /// <summary>
        /// Collects every search match by calling the paged overload with offset equal to the
        /// number of items already gathered and a page size of 50, sorted by file name ascending
        /// with no system or root folder filter.
        /// </summary>
        public FileInfo[] SearchFiles(string backupServer, string search, CancellationToken cToken)
        {
            List<FileInfo> result = new List<FileInfo>();
            int total = 0;
            // The loop stops once the gathered count reaches the total the last page reported;
            // with a total of 120 the offsets are 0, 50 and 100, and the third page brings the
            // count to 120.
            do
            {
                FileInfo[] buff = SearchFiles(
                    backupServer,
                    null,
                    null,
                    search,
                    SortField.FileName,
                    SortDirection.ASC,
                    result.Count,
                    50,
                    out total,
                    cToken);
                result.AddRange(buff);
            }
            while (result.Count < total);

            return result.ToArray();
        }

        /// <summary>
        /// Runs one SearchFilesEx page and returns its items, reporting the server's overall match
        /// count through total.
        /// </summary>
        public FileInfo[] SearchFiles(string backupServer, string sysName, string rootFolder, string search, SortField sortBy, SortDirection sortDirection,
            int offset, int pagesize, out int total, CancellationToken cToken)
        {
            if (Log.IsInfoEnabled)
                Log.Info("SearchFilesEx(...) for [{0}]", CredentialsProvider.Login);

            FileInfo[] retVal = null;

            // An out parameter cannot be used inside a lambda, so the server's count lands in this
            // local and is copied to total afterwards.
            int localTotal = 0;

            using (var ws = Web.Init<IBackupDataService>())
            using (cToken.Register(() => ws.Abort()))
            {
                // retVal is filled by the lambda's out argument through the closure; it stays null
                // if the call never completes.
                MethodResult res = AuthHelper.CallWithTokenRenew(cp =>
                {
                    var resx = ws.Channel.SearchFilesEx(cp.Login,
                        null,
                        sysName,
                        rootFolder,
                        true,
                        search,
                        "",
                        null,
                        null,
                        null,
                        null,
                        sortBy,
                        sortDirection,
                        offset,
                        pagesize,
                        out localTotal,
                        out retVal,
                        cp.AuthToken,
                        null);
                    Log.Debug("SearchFileEx returned code {0}", resx.ResultCode);
                    resx.ThrowIfInvalidToken();
                    return resx;
                }, CredentialsProvider, "SearchFiles");
                cToken.ThrowIfCancellationRequested();
                total = localTotal;
                if (res.ResultCode != ResultCode.OK)
                {
                    Log.Error("Server response={0}", res.Message);
                    throw new ServerBadResponseException(res.Description());
                }

                total = localTotal;
            }

            if(Log.IsInfoEnabled)
                Log.Info("ok");

            return retVal;
        }

        /// <summary>
        /// Reads a folder listing page by page, 50 entries at a time, until the number of entries
        /// received reaches the server's total count.
        /// </summary>
        public FileInfo[] GetAccountFilesAndFolders(string serverName, string systemName, string path, SortField sortField,
            SortDirection sortDirection, CancellationToken cToken)
        {
            if (Log.IsInfoEnabled)
                Log.Info("GetAccountFilesAndFolders(...) for [{0}]", CredentialsProvider.Login);

            // Avoid duplicate entries returned by the server
            var result = new Dictionary<Tuple<bool, string>, FileInfo>();

            // One channel serves every page of the loop, and one cancellation registration covers
            // them all.
            using (var ws = Web.Init<IBackupDataService>())
            using (cToken.Register(() => ws.Abort()))
            {
                int totalCount = 0;
                int startIndex = 0;
                // startIndex advances by the entries actually received, not by 50; with a total of
                // 75 the first page moves it to 50 and the second to 75, which ends the loop.
                do
                {
                    FileInfo[] fileInfos = null;
                    MethodResult res = AuthHelper.CallWithTokenRenew(cp =>
                    {
                        var resx = ws.Channel.GetAccountFilesAndFolders2(cp.Login, null, systemName, path, sortField,
                            sortDirection, startIndex, 50, out totalCount, out fileInfos, cp.AuthToken, null);
                        Log.Debug("Web method GetAccountFilesAndFolders2 returned {0}", resx.ResultCode);
                        (resx).ThrowIfInvalidToken();
                        return resx;
                    }, CredentialsProvider, "GetAccountFilesAndFolders");

                    cToken.ThrowIfCancellationRequested();

                    if (res.ResultCode != ResultCode.OK)
                    {
                        Log.Error("Server response={0}", res.Message);
                        throw new ServerBadResponseException(res.Description());
                    }

                    foreach (FileInfo fi in fileInfos)
                    {
                        // Keying on folder-or-file plus name keeps a folder and a file with the
                        // same name apart, while a repeated entry replaces the earlier one.
                        result[Tuple.Create(fi.Type == FileItemType.Folder, fi.Name)] = fi;
                        startIndex++;
                    }
                }
                while (startIndex < totalCount);
            }
            if(Log.IsInfoEnabled)
                Log.Info("ok");

            return result.Values.ToArray();
        }

        /// <summary>
        /// Lists the names of the systems backed up under the account, dropping the other
        /// SystemInfo fields.
        /// </summary>
        public string[] GetAccountSystems(string backupServer, CancellationToken cToken)
        {
            SystemInfo[] sysInfos = null;
            if(Log.IsInfoEnabled)
                Log.Info("GetAccountSystems(...) for [{0}]", CredentialsProvider.Login);
            using (var ws = Web.Init<IBackupDataService>())
            using (cToken.Register(() => ws.Abort()))
            {
                MethodResult res = AuthHelper.CallWithTokenRenew(cp =>
                {
                    var resx = ws.Channel.GetAccountSystems2(cp.Login, null, out sysInfos, cp.AuthToken, null);
                    Log.Debug("Web method GetAccountSystems returned {0}", resx.ResultCode);
                    (resx).ThrowIfInvalidToken();
                    return resx;
                }, CredentialsProvider, "GetAccountSystems");

                cToken.ThrowIfCancellationRequested();

                if (res.ResultCode != ResultCode.OK)
                {
                    Log.Error("Server response={0}", res.Message);
                    throw new ServerBadResponseException(res.Description());
                }
            }

            if(Log.IsInfoEnabled)
                Log.Info("ok");

            // ConvertAll keeps the server's order and maps each SystemInfo to its name alone.
            return Array.ConvertAll(sysInfos, si => si.SystemName);
        }

        /// <summary>
        /// Fetches every stored version of one file and returns them newest first.
        /// </summary>
        public FileVersion[] GetFileVersions(string serverName, long fileId, CancellationToken cToken)
        {
            FileVersion[] versions = null;
            if(Log.IsInfoEnabled)
                Log.Info("GetFileVersions(...) for [{0}]", CredentialsProvider.Login);

            using (var ws = Web.Init<IBackupDataService>())
            using (cToken.Register(() => ws.Abort()))
            {
                MethodResult res = AuthHelper.CallWithTokenRenew(cp =>
                {
                    var resx = ws.Channel.GetFileVersions2(cp.Login, null, fileId, out versions, cp.AuthToken, null);
                    Log.Debug("Web method GetFileVersions2 returned {0}", resx.ResultCode);
                    (resx).ThrowIfInvalidToken();
                    return resx;
                }, CredentialsProvider, "GetFileVersions");

                cToken.ThrowIfCancellationRequested();

                if (res.ResultCode != ResultCode.OK)
                {
                    Log.Error("Server response={0}", res.Message);
                    throw new ServerBadResponseException(res.Description());
                }
            }

            if(Log.IsInfoEnabled)
                Log.Info("ok");

            // The comparer compares the second date to the first, reversing the order, so versions
            // dated 3, 1 and 2 come back as 3, 2, 1.
            Array.Sort(versions, (fv1, fv2 ) => fv2.BackupDate.CompareTo(fv1.BackupDate));
            return versions;
        }

    }
}

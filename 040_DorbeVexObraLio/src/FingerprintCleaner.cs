/*
 * Removes entries from the local fingerprint database for files and folders that the cloud reports
 * as deleted by other users, paging through the server's deleted-file list. The work runs under an
 * impersonated Windows user and opens a recovery web service, a cancellation hook and a repository
 * cleaner for the whole pass. The position reached in the list (last id and deletion date) is
 * saved in the protected database config after each page and once more at the end, so the next run
 * continues from there. An empty local file list short-circuits the pass: it only records the
 * server's current maximum deleted id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Alphaleonis.Win32.Filesystem;
using VALSAFEN.Client.Core.DB.Repositories.Protect;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Items;
using VALSAFEN.Client.Core.Secure;
using Binding = VALSAFEN.Client.Core.Web.WS;
using VALSAFEN.Contracts.BackupServer.RDSS;
using VALSAFEN.Contracts.Shared;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.Core.Backup;
using DorbeVex.Client.Library.Core.Impersonation;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Backup;
using DorbeVex.Common;

namespace DorbeVex.ObraLio
{
    public class FingerprintCleaner : Logged
    {
        private readonly IBackupSession _backupSession;
        /// <summary>
        /// Built over the synchronized protect database; both the paging position and the cleaner
        /// come from this repository.
        /// </summary>
        private readonly IProtectRepository _protectRepository;
        private readonly ICredentialsProvider _credentialsProvider;

        /// <summary>
        /// Creates its repository and credentials provider itself, so only the session has to be
        /// supplied by the caller.
        /// </summary>
        public FingerprintCleaner(IBackupSession backupSession)
        {
            _backupSession = backupSession;
            _protectRepository = new ProtectRepository(VALSAFEN.Client.Core.DB.DB.ProtectSync());
            _credentialsProvider = new CredentialsProvider(backupSession.Account);

        }
        /// <summary>
        /// Logs on the impersonated user before any path is touched, and the context is disposed
        /// after cleanup, so file access happens under that user.
        /// </summary>
        public void CleanDeletedFiles()
        {
            using (IWindowsUserContext windowsUserContext = WindowsUserContext.GetMultipleImpersonationContext(_backupSession.CurrentOSUser, _backupSession.CallingProcessName))
            {
                windowsUserContext.Logon();
                CleanDeletedFilesPrivate();
            }
           
        }

        private void CleanDeletedFilesPrivate()
        {
            // The backup termination token aborts the recover channel, so stopping the backup
            // interrupts a pending page request. The registration is disposed before the channel
            // because using blocks dispose in reverse order.
            using (var operation = this.Operation("Cleanup of files deleted in cloud by other users", OperationsLogLevel.Medium))
            using (var recover = Binding.Init<IRecover>(20))
            using (_backupSession.BackupTerminationToken.Register(recover.Abort))
            using (var cleaner = _protectRepository.OpenCleaner())
            {
                // A true result means the position was only initialized because there are no local
                // files, so nothing is fetched or deleted.
                if (!InitializeDeletedFilesData(recover))
                {

                    // Starts from the stored position, where a missing date is already replaced by
                    // one a century back.
                    var clientDeleteFilesDbConfig = LoadDbDeletedFilesConfig();

                    GetDeletedFilesListPagedResult result;
                    var processedFiles = 0;
                    // Saving the position on every page goes through this five-second throttler;
                    // the final position is written again without it after the loop.
                    var throttler = new ExecutionThrottler(TimeSpan.FromSeconds(5));
                    do
                    {
                        // Each request uses the position copied from the previous page's result,
                        // so the pages follow one another until IsLastPage is set.
                        result = operation.Operation("Get page with deleted files", () => GetDeletedFiles(recover, clientDeleteFilesDbConfig));

                        var folderPaths = new List<string>();
                        var filePaths = new List<string>();

                        result.DelitedFiles.ForEach(file =>
                        {
                            // Mapped drive letters are turned into UNC paths so they match the
                            // paths the repository holds.
                            var mappedPath = PathUtils.IsMapped(file.FolderPath)
                                ? _backupSession.NetworkManager.GetUncFromMappedPath(file.FolderPath)
                                : file.FolderPath;

                            // An entry with no file name stands for a whole folder; its contents
                            // are deleted as a group instead of by file path.
                            if (file.FileName.IsNullOrEmpty())
                            {
                                folderPaths.Add(mappedPath);
                                return;
                            }
                            filePaths.Add(Path.Combine(mappedPath, file.FileName));
                        });

                        operation.Info("Loaded {0} folder and {1} file paths to delete", folderPaths.Count, filePaths.Count);

                        if (folderPaths.Any())
                        {
                            operation.Operation("Delete folders", () => cleaner.DeleteFilesInsideFolders(folderPaths, true), folderPaths.Count);
                        }

                        if (filePaths.Any())
                        {
                            // Only the count returned for single files is added, so folder
                            // deletions are not part of the logged total.
                            processedFiles += operation.Operation("Delete files", () => cleaner.DeleteFiles(filePaths, true), filePaths.Count);
                        }

                        // The position moves to this page's last id and date even when the page
                        // held no paths.
                        clientDeleteFilesDbConfig.CloudDeletedLastDate = result.LastDeletedDate;
                        clientDeleteFilesDbConfig.CloudDeletedLastId = result.LastIid;
                        throttler.Execute(()=> StoreDbDeletedFilesConfig(clientDeleteFilesDbConfig));	                        

                    } while (!result.IsLastPage);

                    operation.Info("Deleted {0} files in total", processedFiles);

                    // Unthrottled write so the last page's position is persisted before the pass
                    // ends.
                    StoreDbDeletedFilesConfig(clientDeleteFilesDbConfig);
                }
            }
        }

        /// <summary>
        /// Returns true only when the local file count is zero. In that case there is nothing to
        /// clean, so the server's current maximum deleted id and its date become the starting point
        /// and older deletions are never fetched.
        /// </summary>
        private bool InitializeDeletedFilesData(IWebService<IRecover> recover)
        {
            if (_protectRepository.GetFilesCount() == 0) //Case when fprint database is sync but files list is empty
            {
                var maxDeletedFileIdRequest = new GetMaxDeletedFileIdRequest(); 
                var maxDeletedFileIdResult = AuthHelper.CallWithTokenRenew(
                    (credentials) =>
                    {
                        // Login and token come from the credentials handed to the lambda, so
                        // whatever credentials CallWithTokenRenew supplies are used for the
                        // request.
                        maxDeletedFileIdRequest.UserName = credentials.Login;
                        maxDeletedFileIdRequest.Token = credentials.AuthToken;
                        var response = recover.Channel.GetMaxDeletedFileId(maxDeletedFileIdRequest);
                        response.Result.ThrowIfInvalidToken();
                        return response;
                    }, _credentialsProvider, CancellationToken.None, "Get max deleted file id failed");

                var cloudDeletedFileInfo = new CloudDeletedFileInfo()
                {
                    CloudDeletedLastDate = maxDeletedFileIdResult.LastDeletedDate,
                    CloudDeletedLastId = maxDeletedFileIdResult.MaxDeletedFileId
                };

                StoreDbDeletedFilesConfig(cloudDeletedFileInfo);

                return true;
            }

            return false;
        }

        private CloudDeletedFileInfo LoadDbDeletedFilesConfig()
        {
            // A config read from a site without the proper table has DateTime.MinValue; it is
            // moved back one hundred years from now, so the date no longer holds MinValue while
            // still coming before any recorded deletion.
            var clientDeleteFilesDBConfig = _protectRepository.LoadProtectedDbConfig();

            //The case when site doesnt contain proper configuration table
            if (clientDeleteFilesDBConfig.CloudDeletedLastDate == DateTime.MinValue)
                clientDeleteFilesDBConfig.CloudDeletedLastDate = DateTime.Now.AddYears(-100);

            return clientDeleteFilesDBConfig;
        }

        private void StoreDbDeletedFilesConfig(CloudDeletedFileInfo cloudDeletedFileInfo)
        {
            _protectRepository.StoreProtectedDbConfig(cloudDeletedFileInfo);
        }

        private GetDeletedFilesListPagedResult GetDeletedFiles(IWebService<IRecover> recover, CloudDeletedFileInfo dbInfo)
        {
            // The account login set here is replaced by the credential login inside the call
            // below; the page size comes from the recovery batch setting.
            var response = new GetDeletedFilesListPagedRequest()
            {
                PageSize = ApplicationSettings.RecoveryBatchSize,
                Password = _backupSession.Account.Password,
                UserName = _backupSession.Account.Login,
                SystemName = Client.Library.Core.Computer.GetComputerName(),
                LastIid = dbInfo.CloudDeletedLastId,
                LastDeletedDate = dbInfo.CloudDeletedLastDate
            };

            Log.Info("Get page with deleted files from site");

            return AuthHelper.CallWithTokenRenew(
                    (credentials) =>
                    {
                        response.UserName = credentials.Login;
                        response.Token = credentials.AuthToken;
                        var result = recover.Channel.GetDeletedFilesListPaged(response);
                        // An invalid-token result is raised as an exception here so that
                        // CallWithTokenRenew sees it, not the page loop.
                        result.Result.ThrowIfInvalidToken();
                        return result;
                    }, _credentialsProvider, "Get deleted files page failed");
        }
    }
}

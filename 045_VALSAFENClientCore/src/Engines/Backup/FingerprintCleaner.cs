/*
 * Removes entries for files and folders that the backup service reports as deleted from the local
 * protect database, paging through the server's deleted-files list. CleanDeletedFiles impersonates
 * the session's OS user and then runs the cleanup over a recovery channel that is aborted if the
 * backup termination token fires. If the local database holds no files, it only stores the
 * server's current maximum deleted id and date as the starting point and stops. Otherwise it
 * resumes from the stored last id and date, deletes each page's entries through the repository
 * cleaner, and saves the advancing position after every page.
 */
using Alphaleonis.Win32.Filesystem;
using Operations;
using Operations.Logger;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.Repositories.Protect;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Items;
using VALSAFEN.Client.Core.Engines.Tools;
using static VALSAFEN.Client.Core.Web.WS;
using VALSAFEN.Client.Core.Secure;
using DorbeVex.Client.Library.Core.Impersonation;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService;
using VALSAFEN.Contracts.BackupServer.RDSS;
using VALSAFEN.Contracts.Shared;
using VALSAFEN.SharedContext.Logging;
using System;
using System.Collections.Generic;
using System.Linq;


namespace VALSAFEN.Client.Core.Engines.Backup
{
    public class FingerprintCleaner : Logged
    {
        private readonly IBackupSession _backupSession;
        private readonly IProtectRepository _protectRepository;
        private readonly ICredentialsProvider _credentialsProvider;
        /// <summary>
        /// Builds its own repository over the sync protect database and a credentials provider from
        /// the session account, so only the session has to be supplied.
        /// </summary>
        public FingerprintCleaner(IBackupSession backupSession)
        {
            _backupSession = backupSession;
            _protectRepository = new ProtectRepository(DB.DB.ProtectSync());
            _credentialsProvider = new AccountManagement.User.CredentialsProvider(backupSession.Account);
        }

        public void CleanDeletedFiles()
        {
            using (var wic = WindowsUserContext.GetMultipleImpersonationContext(_backupSession.CurrentOSUser, _backupSession.CallingProcessName))
            {
                // Logon happens before DoCleanDeletedFiles, so every database and service call in
                // the cleanup runs as the session's OS user until the context is disposed.
                wic.Logon();
                DoCleanDeletedFiles();
            }
        }

        private void DoCleanDeletedFiles()
        {
            using (var op = this.Operation("DoCleanDeletedFiles"))
            {
                using (var recoveryChannel = Binding.Init<IRecover>(20))
                {
                    // The registration is disposed in the finally block, which runs before the
                    // using block disposes the channel, so a later cancellation cannot abort a
                    // disposed channel.
                    var registration = _backupSession.BackupTerminationToken.Register(
                        () => { recoveryChannel.Abort(); }); // will also be executed if the token already canceled

                    try
                    {
                        // first try to do it with sync DB (will also check if the DB is empty and needs to be seeded)
                        using (var cleaner = _protectRepository.OpenCleaner())
                        {
                            // A true result means the empty database was only seeded with a
                            // starting position; returning here still disposes the cleaner and the
                            // token registration.
                            if (SyncCleanIfApplicable(recoveryChannel)) return;

                            var cloudDeletedInfo = LoadLastDeleteInfo();

                            var counter = 0;
                            GetDeletedFilesListPagedResult result;

                            // Saves made while paging go through this throttler with a five-second
                            // interval; the unthrottled save after the loop makes sure the final
                            // position is stored.
                            var throttler = new ExecutionThrottler(TimeSpan.FromSeconds(5));

                            // Each request sends the last id and date taken from the previous
                            // page, and the loop ends when the server marks a page as the last.
                            do
                            {
                                result = op.Operation("Requesting next page",
                                        () => RequestNextPage(recoveryChannel, cloudDeletedInfo));

                                var files = new List<string>();
                                var folders = new List<string>();

                                // An entry with an empty FileName stands for a whole folder. For
                                // example, folder path P with FileName "a.txt" adds P\a.txt to
                                // files, and the same path with an empty name adds P to folders.
                                // Mapped drive paths are turned into UNC form first.
                                result.DelitedFiles.ForEach(item =>
                                {
                                    var itemPath = PathUtils.IsMapped(item.FolderPath)
                                        ? _backupSession.NetworkManager.GetUncFromMappedPath(item.FolderPath)
                                        : item.FolderPath;

                                    if (item.FileName.IsNullOrEmpty())
                                    {
                                        folders.Add(itemPath);
                                        return; // self-managed closures, instead of continue
                                    }

                                    files.Add(Alphaleonis.Win32.Filesystem.Path.Combine(itemPath, item.FileName));
                                });

                                op.Info("Accepted folders: {0}, Files: {1}", folders.Count, files.Count);

                                if (folders.Any())
                                {
                                    // Folder deletions are not added to the counter, so the total
                                    // logged after the loop counts only rows removed by file
                                    // deletes.
                                    op.Operation("Removing folder(s)", () => cleaner.DeleteFilesInsideFolders(folders, false));
                                }

                                if (files.Any())
                                {
                                    counter += op.Operation("Removing file(s)", () => cleaner.DeleteFiles(files, false));
                                }

                                // The position moves to the last date and id of this page before
                                // saving, so a rerun after an abort resumes after this page.
                                cloudDeletedInfo.CloudDeletedLastDate = result.LastDeletedDate;
                                cloudDeletedInfo.CloudDeletedLastId = result.LastIid;
                                throttler.Execute(() => SaveLastDeleteInfo(cloudDeletedInfo));
                            } while (!result.IsLastPage);

                            op.Info("Total rows affected by cleanup procedure: {0}", counter);

                            SaveLastDeleteInfo(cloudDeletedInfo);
                        }
                    }
                    finally
                    {
                        registration.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Seeds the position only when the local database has no files. It asks the server for its
        /// maximum deleted file id and last deleted date, stores them, and returns true so the
        /// caller skips paging. Later runs then start from that point instead of replaying the
        /// whole history.
        /// </summary>
        private bool SyncCleanIfApplicable(IWebService<IRecover> recoveryChannel)
        {
            if (_protectRepository.GetFilesCount() == 0)
            {
                var request = new GetMaxDeletedFileIdRequest();

                // The login and token are set inside the lambda, so every call the helper makes
                // uses the credentials current at that moment. An invalid-token result is raised
                // as an exception from within the call.
                var result = AuthHelper.CallWithTokenRenew(cp =>
                {
                    request.UserName = cp.Login;
                    request.Token = cp.AuthToken;

                    var res = recoveryChannel.Channel.GetMaxDeletedFileId(request);
                    res.Result.ThrowIfInvalidToken();

                    return res;
                }, _credentialsProvider);

                var info = new DB.Repositories.Protect.Items.CloudDeletedFileInfo();
                info.CloudDeletedLastDate = result.LastDeletedDate;
                info.CloudDeletedLastId = result.MaxDeletedFileId;
                SaveLastDeleteInfo(info);

                return true;
            }

            return false;
        }

        /// <summary>
        /// A stored date of DateTime.MinValue means no position was ever saved. It is replaced with
        /// the current time minus 100 years, so the first paged request covers the whole history.
        /// </summary>
        private CloudDeletedFileInfo LoadLastDeleteInfo()
        {
            var info = _protectRepository.LoadProtectedDbConfig();

            var year100AgoDate = DateTime.Now.AddYears(-100);

            if (info.CloudDeletedLastDate == DateTime.MinValue)
            {
                info.CloudDeletedLastDate = year100AgoDate;
            }
            return info;
        }


        private void SaveLastDeleteInfo(CloudDeletedFileInfo cloudDeletedInfo)
        {
            _protectRepository.StoreProtectedDbConfig(cloudDeletedInfo);
        }

        private GetDeletedFilesListPagedResult RequestNextPage(IWebService<IRecover> recoveryChannel, CloudDeletedFileInfo cloudDeletedInfo)
        {
            var request = new GetDeletedFilesListPagedRequest
            {
                PageSize = ApplicationSettings.RecoveryBatchSize,
                SystemName = Computer.GetComputerName(),
                LastIid = cloudDeletedInfo.CloudDeletedLastId,
                LastDeletedDate = cloudDeletedInfo.CloudDeletedLastDate
            };
            // The account login set here is overwritten by cp.Login inside the lambda below; the
            // password stays as set.
            request.Password = _backupSession.Account.Password;
            request.UserName = _backupSession.Account.Login;

            Log.Info("Requesting next page.");

            return AuthHelper.CallWithTokenRenew(cp =>
            {
                request.UserName = cp.Login;
                request.Token = cp.AuthToken;

                var res = recoveryChannel.Channel.GetDeletedFilesListPaged(request);
                res.Result.ThrowIfInvalidToken();

                return res;
            }, _credentialsProvider);
        }
    }
}

/*
 * Deletes an account's files from private storage in batches issued by the server, at most once
 * per cleanup interval. CleanUpAccount asks the backup service for a batch starting at three saved
 * cursors. ProcessFilesBatch then deletes each file through its signed URL, and the deleted ids
 * are confirmed back to the service. Only after that are the cursors advanced and saved. An empty
 * batch ends the loop and records the cleanup time. Both service calls go through
 * AuthHelper.CallWithTokenRenew, and an invalid-token result is turned into an exception there.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Operations;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Recovery.Exceptions;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Tools;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Contracts.Shared;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;
using VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService;

namespace VALSAFEN.Client.Core.Engines.CleanUp
{
    public class PrivateStorageCleanUpEngine : Logged
    {
        /// <summary>
        /// Each engine instance gets its own repository built from the database configuration.
        /// </summary>
        private readonly IAccountRepository _accountRepository = new AccountRepository(DB.DB.Config());
        private readonly TimeSpan _cleanUpInterval = TimeSpan.FromDays(1);

        public async Task CleanUpAccount(Account account)
        {
            using var op = this.Operation();
            if (!account.StorageType.IsPrivateStorage())
            {
                op.Info($"Skipping cleanup for {account.Login} because it's not a private storage account.");
                return;
            }

            op.Info($"Last {account.Login} cleanup: {account.LastCleanUp}.");

            // Example: a last cleanup at 10:00 yields a skip date of 10:00 the next day, and any
            // run before then returns. LastCleanUp is written with UtcNow, so both sides are in
            // UTC.
            var skipDate = account.LastCleanUp + _cleanUpInterval;
            var skipNext = DateTime.UtcNow;
            if (skipDate > skipNext)
            {
                op.Info($"Skipping cleanup for {account.Login}.");
                return;
            }

            var credentialsProvider = new CredentialsProvider(account);
            // One service channel is reused for every fetch and confirm call in the loop, and
            // disposed when the method exits.
            using var ws = WS.Init<IClientBackupService>(10);

            while (true)
            {
                // Rebuilt on each pass from the account's cursors, which UpdatePointers advanced
                // after the previous confirmed batch.
                var request = new GetFilesToDeleteOnPrivateStorageRequest
                {
                    FilesPointer = account.CleanupFilesPointer,
                    DeltasPointer = account.CleanupDeltasPointer,
                    SharedFilesPointer = account.CleanupSharedFilesPointer
                };

                var fileResult = AuthHelper.CallWithTokenRenew(cp =>
                {
                    // Set inside the callback, so each invocation reads whatever token the account
                    // currently holds.
                    request.UserName = account.Login;
                    request.Token = account.AuthToken;

                    var response = ws.Channel.GetFilesToDeleteOnPrivateStorage(request);
                    op.Debug("Server returned result {0}", response.Result.ToString());

                    response.Result.ThrowIfInvalidToken();
                    return response;
                }, credentialsProvider, "CleanUpAccount");

                // Any non-success result aborts with the cursors unchanged, so the next run starts
                // from the same batch.
                if (fileResult.Result.ResultCode != ResultCode.Success)
                {
                    op.Error("Couldn't get list of files to deletion. Server response = [{0}]", fileResult.Result.Description());
                    throw new DeleteException();
                }

                // Pointers are saved only once a batch is deleted and confirmed, so an interrupted
                // run repeats this batch.
                if (!fileResult.FilesToDelete.AnySafe())
                {
                    // The server's cursors are saved even for an empty batch, then LastCleanUp is
                    // saved in a second repository update.
                    UpdatePointers(account, fileResult);
                    account.LastCleanUp = DateTime.UtcNow;
                    _accountRepository.UpdateCleanUpParameters(account);
                    break;
                }

                // On a failed delete the confirm request carries only the files deleted before the
                // failure, and the pointers stay put so the batch is fetched again.
                var confirmRequest = await ProcessFilesBatch(fileResult);
                // The confirmation is sent before the completeness check, so the server learns
                // about a partial deletion too.
                AuthHelper.CallWithTokenRenew(
                    cp =>
                    {
                        confirmRequest.UserName = account.Login;
                        confirmRequest.Token = account.AuthToken;

                        var response = ws.Channel.ConfirmPrivateStorageFilesDeletion(confirmRequest);
                        op.Debug("Server returned result {0}", response.Result.ToString());

                        response.Result.ThrowIfInvalidToken();
                        return response;
                    }, credentialsProvider, "CleanUpAccount");

                // Fewer results than files means ProcessFilesBatch stopped at a failing file. The
                // method throws without advancing the cursors, so the batch is fetched again
                // later.
                if (confirmRequest.DeletionResults.Count() < fileResult.FilesToDelete.Count())
                {
                    op.Error("Couldn't delete all files in the batch.");
                    throw new DeleteException();
                }
                // Advances the cursors past the confirmed batch; the loop then asks for the next
                // one.
                UpdatePointers(account, fileResult);
            }
        }

        private void UpdatePointers(Account account, GetFilesToDeleteOnPrivateStorageResult task)
        {
            using var op = this.Operation();
            account.CleanupFilesPointer = task.FilesPointer;
            account.CleanupDeltasPointer = task.DeltasPointer;
            account.CleanupSharedFilesPointer = task.SharedFilesPointer;
            _accountRepository.UpdateCleanUpParameters(account);
        }

        /// <summary>
        /// Deletes files one after another with a single HttpClient, and stops at the first file
        /// whose retries are exhausted.
        /// </summary>
        private async Task<ConfirmPrivateStorageFileDeletionRequest> ProcessFilesBatch(GetFilesToDeleteOnPrivateStorageResult task)
        {
            using var op = this.Operation();
            using var httpClient = new HttpClient();
            var deletionResults = new System.Collections.Generic.List<PrivateStorageFileDeletionConfirmed>();
            var failed = false;
            foreach (var file in task.FilesToDelete)
            {
                // The final failure callback only sets the flag; the check after the retry call
                // stops the loop.
                MultipliedRetry.Retry("DeleteFile", new MultipliedPause(2000, 1.1, null), 3, () =>
                    {
                        // Blocks on the async delete inside the retry delegate. A non-success
                        // status throws so that the retry fires, and a success records the FileId.
                        var result = httpClient.DeleteAsync(file.FileDeleteSignedUrl).GetAwaiter().GetResult();
                        if (result.IsSuccessStatusCode)
                            deletionResults.Add(new PrivateStorageFileDeletionConfirmed
                            {
                                FileId = file.FileId
                            });
                        else
                            throw new Exception($"Error deleting file. Server response = [{file.FileId}] {result.StatusCode}");
                    }, null, default, null, (r, e) => failed = true);
                // Files already deleted in this batch are still listed in the returned request.
                if (failed) return new ConfirmPrivateStorageFileDeletionRequest { DeletionResults = deletionResults.ToArray() };
            }
            // Reached only when every file in the batch was deleted, so the results match the
            // batch count.
            return new ConfirmPrivateStorageFileDeletionRequest { DeletionResults = deletionResults.ToArray() };
        }
    }
}

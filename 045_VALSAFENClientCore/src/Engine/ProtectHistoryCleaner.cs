/*
 * Removes from the local protect history the files and folders that the recover server reports as
 * deleted. Cleanup loads a stored cursor (the last id and date) and requests pages of deletions
 * starting from that cursor. It converts each entry to a rooted local path and deletes the
 * matching history entries. It stores the cursor taken from each page before asking for the next,
 * so a cancelled or interrupted run resumes after the last finished page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using JetBrains.Annotations;
using Operations;
using VALSAFEN.Client.Core.DB.Protect;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Items;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Contracts.BackupServer;
using VALSAFEN.Contracts.BackupServer.RDSS;

namespace VALSAFEN.Client.Core.Engine
{
    public class ProtectHistoryCleaner
    {
        private readonly CancellationToken _cancel;
        private readonly IAppInfo _appInfo;
        private CloudDeletedFileInfo _cloudDeletedFileInfo;
        private readonly IProtectHistory _protectHistory;
        private readonly IRecoverServer _recoverServer;
        private readonly long _pageSize;



        /// <summary>
        /// Arguments are stored without null checks; pageSize is passed unchanged to every page
        /// request.
        /// </summary>
        public ProtectHistoryCleaner(
            [NotNull] IRecoverServer recoverServer,
            [NotNull] IAppInfo appInfo,
            [NotNull] IProtectHistory protectHistory,
            long pageSize,
            CancellationToken cancel)
        {
            this._recoverServer = recoverServer;
            this._appInfo = appInfo;
            this._protectHistory = protectHistory;
            this._pageSize = pageSize;
            this._cancel = cancel;
        }

        public void Cleanup()
        {
            using (var operation = this.Operation())
            {
                this.LoadConfig();
                GetDeletedFilesListPagedResult page;
                do
                {
                    // Cancellation is checked once per page; breaking here leaves the cursor at
                    // the last page that was stored.
                    if (this._cancel.IsCancellationRequested)
                    {
                        break;
                    }

                    page = this._recoverServer.RequestNextPage(this._cloudDeletedFileInfo, this._appInfo, this._pageSize);

                    var files = new List<string>();
                    var folders = new List<string>();

                    foreach (var delitedFile in page.DelitedFiles)
                    {
                        var sep = Path.DirectorySeparatorChar;
                        // This converts the path to the local separator with one leading
                        // separator: on a '/' system, "\Docs\A" and "Docs\A" both become
                        // "/Docs/A", and an empty folder path becomes "/".
                        var folderPath = sep + delitedFile.FolderPath.Replace('\\', sep).TrimStart(sep);
                        // An entry without a file name stands for a whole folder.
                        if (string.IsNullOrEmpty(delitedFile.FileName))
                        {
                            folders.Add(folderPath);
                        }
                        else
                        {
                            // For example, "/Docs/A" and "x.txt" combine to "/Docs/A/x.txt".
                            files.Add(Path.Combine(folderPath, delitedFile.FileName));
                        }
                    }

                    if (folders.Any())
                    {
                        operation.Operation($"Delete Folders (x{folders.Count})",
                            () => this._protectHistory.DeleteFilesInsideFolder(folders, false, true, true));
                        folders.Clear();
                    }

                    if (files.Any())
                    {
                        operation.Operation($"Delete Files (x{files.Count})",
                            () => this._protectHistory.Delete(files, null, true));
                        files.Clear();
                    }

                    // This runs only after the page's deletions, so the stored cursor never moves
                    // past deletions that were not attempted.
                    this.UpdateConfig(page);

                } while (!page.IsLastPage);
            }
        }

        private void LoadConfig()
        {
            this._cloudDeletedFileInfo = this._protectHistory.LoadProtectedDbConfig();
            // MinValue means no date has been stored yet; it is replaced with a date a hundred
            // years before now, so the first request starts far in the past.
            if (this._cloudDeletedFileInfo.CloudDeletedLastDate == DateTime.MinValue)
            {
                this._cloudDeletedFileInfo.CloudDeletedLastDate = DateTime.Now.AddYears(-100);
            }
        }

        private void UpdateConfig([NotNull] GetDeletedFilesListPagedResult page)
        {
            // The page's last id and date become the starting point for the next RequestNextPage
            // call and for later runs.
            this._cloudDeletedFileInfo.CloudDeletedLastId = page.LastIid;
            this._cloudDeletedFileInfo.CloudDeletedLastDate = page.LastDeletedDate;
            this._protectHistory.StoreProtectedDbConfig(this._cloudDeletedFileInfo);
        }
    }
}

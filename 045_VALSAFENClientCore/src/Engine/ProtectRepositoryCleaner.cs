/*
 * Removes from the local protect repository the files and folders that the recovery server reports
 * as deleted, fetching that list one page at a time. A cursor, made of the last id and the last
 * deleted date, is loaded from the repository's stored config and sent with every page request.
 * The cursor is saved again after each page, so a later run resumes after the last page that was
 * fully processed. Cleanup runs inside an Operation and a repository cleaner scope, and both are
 * disposed when it returns, including on cancellation, which is checked before each page request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Operations;
using VALSAFEN.Contracts.BackupServer.RDSS;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Items;
using VALSAFEN.Client.Core.Web;

namespace VALSAFEN.Client.Core.Engine
{
    public class ProtectRepositoryCleaner
    {
        private readonly long _pageSize;
        private readonly IRecoverServer _recoverServer;
        private readonly IAppInfo _appInfo;
        private readonly IProtectRepository _protectRepository;
        private readonly CancellationToken _cancel;
        /// <summary>
        /// Paging cursor. LoadConfig must fill it before the first RequestNextPage, and
        /// UpdateConfig advances it after each page.
        /// </summary>
        CloudDeletedFileInfo _cloudDeletedFileInfo;

        public ProtectRepositoryCleaner(IRecoverServer recoverServer, IAppInfo appInfo, IProtectRepository protectRepository, long pageSize, CancellationToken cancel)
        {
            _recoverServer = recoverServer;
            _appInfo = appInfo;
            _protectRepository = protectRepository;
            _pageSize = pageSize;
            _cancel = cancel;
        }

        public void Cleanup()
        {
            using(var c = this.Operation(0L, "Cleanup"))
            using(var cleaner = _protectRepository.OpenCleaner())
            {
                LoadConfig();
                GetDeletedFilesListPagedResult page;
                do
                {
                    if(_cancel.IsCancellationRequested)
                        return;
                    page = _recoverServer.RequestNextPage(_cloudDeletedFileInfo, _appInfo, _pageSize);
                    var files = new List<string>();
                    var folders = new List<string>();
                    foreach (var item in page.DelitedFiles)
                    {
                        var sep = Path.DirectorySeparatorChar;
                        // Backslashes become the platform separator, leading separators are
                        // trimmed, and exactly one separator is prepended. For example,
                        // "\Docs\Work" becomes "/Docs/Work" where the separator is '/'.
                        var s = sep + item.FolderPath.Replace('\\', sep).TrimStart(sep);
                        // An entry with no file name stands for a whole folder and goes to
                        // DeleteFilesInsideFolders. Other entries are joined with their folder and
                        // go to DeleteFiles.
                        if(item.FileName.IsNullOrEmpty())
                        {
                            folders.Add(s);
                        }
                        else
                        {
                            files.Add(Path.Combine(s, item.FileName));
                        }
                    }
                    if(folders.Any())
                    {
                        c.Operation("Delete Folders", subOp => cleaner.DeleteFilesInsideFolders(folders, true), folders.Count);
                        folders.Clear();
                    }
                    if(files.Any())
                    {
                        c.Operation("Delete Files", subOp => cleaner.DeleteFiles(files, false), files.Count);
                        files.Clear();
                    }
                    // The cursor is stored only after this page's deletions finish. If a deletion
                    // throws, the same page is requested again on the next run.
                    UpdateConfig(page);
                } while (!page.IsLastPage);
            }
        }



        private void LoadConfig()
        {
            _cloudDeletedFileInfo = _protectRepository.LoadProtectedDbConfig();
            // An unset date is replaced with one a hundred years before now, so the first request
            // starts earlier than any recorded deletion.
            if(_cloudDeletedFileInfo.CloudDeletedLastDate == DateTime.MinValue)
            {
                _cloudDeletedFileInfo.CloudDeletedLastDate = DateTime.Now.AddYears(-100);
            }
        }

        private void UpdateConfig(GetDeletedFilesListPagedResult page)
        {
            _cloudDeletedFileInfo.CloudDeletedLastId = page.LastIid;
            _cloudDeletedFileInfo.CloudDeletedLastDate = page.LastDeletedDate;
            _protectRepository.StoreProtectedDbConfig(_cloudDeletedFileInfo);
        }
    }
}

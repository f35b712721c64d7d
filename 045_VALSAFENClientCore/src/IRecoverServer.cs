using VALSAFEN.Client.Core.DB.Repositories.Protect.Items;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Contracts.BackupServer.FMS.BackupDataService;
using VALSAFEN.Contracts.BackupServer.RDSS;
using System.Collections.Generic;
using System.Threading;

namespace VALSAFEN.Client.Core
{
    /// <summary>
    /// Cloud-side recovery and deletion calls; each one that takes a token can be cancelled through
    /// it.
    /// </summary>
    public interface IRecoverServer : IRemoteServer
    {
        /// <summary>
        /// Get next page with cloud deleted files info
        /// </summary>
        /// <param name="cloudDeletedFileInfo"></param>
        /// <param name="info"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        GetDeletedFilesListPagedResult RequestNextPage(CloudDeletedFileInfo cloudDeletedFileInfo, IAppInfo info, long pageSize);

        /// <summary>
        /// Get metadata about files and folders that should be recovered from cloud
        /// </summary>
        /// <param name="strarrInp"></param>
        /// <param name="cToken"></param>
        /// <returns></returns>
        Contracts.BackupServer.RDSS.Recovery[] GetMetadataAboutFilesToRecover(string[] strarrInp, CancellationToken cToken);

        /// <summary>
        /// For v6.x and later agents. Delete files list that can contain non-deleted files. The server checks if files are deleted and deletes deleted files only.
        /// Level 2 cache may be cleared in case of one or more files are actually deleted.
        /// </summary>
        /// <param name="system"></param>
        /// <param name="deleteFiles"></param>
        /// <param name="cToken"></param>
        /// <exception cref="System.Exception">If connecting error or access denied</exception>
        /// <returns>Number of files deleted</returns>
        int DeleteFiles(string system, IEnumerable<DeleteFileInfo> deleteFiles, CancellationToken cToken);

        /// <summary>
        /// Delete file(s) marked as [Delete Pending] in SQL Server (fms.Files)
        /// 2.x server version started
        /// </summary>
        /// <param name="fileID"></param>
        /// <param name="cToken"></param>
        void DeleteFile(long fileID, CancellationToken cToken);

        /// <summary>
        /// Delete the folder(s) on the server
        /// 2.x server version started
        /// </summary>
        /// <param name="system">Resolved by agent type (Windows/Linux)</param>
        /// <param name="folders"></param>
        /// <param name="cToken"></param>
        void DeleteFolders(string system, string[] folders, CancellationToken cToken);

        /// <summary>
        /// Gets accessible system (folder in case of Online File Manager) names list.
        /// Both web manager and client should use the same name resolution rules.
        /// 2.x server version started
        /// </summary>
        /// <param name="backupServer"></param>
        /// <param name="cToken"></param>
        /// <returns>Array of Accessible systems</returns>
        /// <exception cref="System.Exception">Something wrong happened. Not authorized or connecting error</exception>
        string[] GetAccountSystems(string backupServer, CancellationToken cToken);

        /// <summary>
        /// Gets files and folder listing in the specified path.
        /// 2.x server version started
        /// </summary>
        /// <param name="serverName"></param>
        /// <param name="systemName"></param>
        /// <param name="path"></param>
        /// <param name="sortField"></param>
        /// <param name="sortDirection"></param>
        /// <param name="cToken"></param>
        /// <returns></returns>
        FileInfo[] GetAccountFilesAndFolders(string serverName, string systemName, string path, SortField sortField, SortDirection sortDirection, CancellationToken cToken);

        /// <summary>
        /// 2.x server version started
        /// </summary>
        /// <param name="serverName"></param>
        /// <param name="fileId"></param>
        /// <param name="cToken"></param>
        /// <returns></returns>
        FileVersion[] GetFileVersions(string serverName, long fileId, CancellationToken cToken);

        /// <summary>
        /// For v6.x and later agents. Searches all files for current backup account, limits to 100 rows.
        /// 2.x server version started
        /// </summary>
        /// <param name="backupServer"></param>
        /// <param name="search"></param>
        /// <param name="cToken"></param>
        /// <returns>Limits to 100 rows</returns>
        /// <exception cref="System.Exception">Something wrong or permission denied</exception>
        FileInfo[] SearchFiles(string backupServer, string search, CancellationToken cToken);

        /// <summary>
        /// For v6.x and later agents. Searches all files and folders.
        /// 2.x server version started
        /// </summary>
        /// <param name="backupServer"></param>
        /// <param name="sysName"></param>
        /// <param name="rootFolder"></param>
        /// <param name="search"></param>
        /// <param name="sortBy"></param>
        /// <param name="sortDirection"></param>
        /// <param name="offset"></param>
        /// <param name="pagesize"></param>
        /// <param name="total"></param>
        /// <param name="cToken"></param>
        /// <returns></returns>
        /// <exception cref="System.Exception">Something wrong or permission denied</exception>
        FileInfo[] SearchFiles(string backupServer, string sysName, string rootFolder, string search,
            SortField sortBy, SortDirection sortDirection, int offset, int pagesize, out int total, CancellationToken cToken);
    }
}

/*
 * Declares an asynchronous, cancellable build that reports integer progress through an event,
 * alongside queries about a Windows ADK installation, its default directory and the machine's
 * removable drives.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;


namespace DorbeVex.Client.Library.Core.Jallero
{
    public interface IJalleroISOBuilder
    {
        event EventHandler<int> ProgressChanged;
        Task Build(JalleroISOLocation location, CancellationToken cancellationToken, string pathToAdk = null);

        bool IsWindowsAdkInstalled();
        Task<AdkWinPeLocationInfo> GetWindowsAdkDepthToWinPe(string path, CancellationToken cancellationToken);

        string GetWindowsAdkInstalledDefaultDirecoty();
        IEnumerable<USBDriveInfo> GetRemovableDrives();
    }
}

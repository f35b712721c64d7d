// Stand-in for the bare-metal boot media builder that 039's BaremetalCreateISOViewModel drives
// through 066's IJalleroISOBuilder (the engine images Windows PE from the Windows ADK onto an ISO
// file or a USB drive; neither the ADK nor the engine exists here). The ADK counts as installed
// when its default folder exists; a chosen folder is valid when winpe.wim lies at most 4 levels
// below it. Build reports progress 1..100, stops quietly when cancelled, writes an empty ISO file
// for a file target and nothing to a drive; a failure goes to the error callback, as the engine's do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DorbeVex.Client.Library.Core.Jallero
{
    public class JalleroISOBuilder : IJalleroISOBuilder
    {
        private const string WinPeImage = "winpe.wim";
        private const int MaxDepthToWinPe = 4;
        private readonly Action<Exception> _onError;

        public JalleroISOBuilder(Action<Exception> onError)
        {
            _onError = onError;
        }

        public event EventHandler<int> ProgressChanged;

        public Task Build(JalleroISOLocation location, CancellationToken cancellationToken, string pathToAdk = null)
        {
            return Task.Run(() =>
            {
                try
                {
                    for (int progress = 1; progress <= 100; progress++)
                    {
                        if (cancellationToken.IsCancellationRequested)
                            return;
                        if (progress == 100 && location is JalleroISOFile)
                            File.Create(((JalleroISOFile)location).Path).Dispose();
                        ProgressChanged?.Invoke(this, progress);
                    }
                }
                catch (Exception ex)
                {
                    _onError?.Invoke(ex);
                }
            });
        }

        public bool IsWindowsAdkInstalled()
        {
            return GetWindowsAdkInstalledDefaultDirecoty() != null;
        }

        public Task<AdkWinPeLocationInfo> GetWindowsAdkDepthToWinPe(string path, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                for (int depth = 0; depth < MaxDepthToWinPe && !cancellationToken.IsCancellationRequested; depth++)
                {
                    if (Directory.Exists(path) && FindAtDepth(path, depth))
                        return new AdkWinPeLocationInfo(true, depth + 1);
                }
                return AdkWinPeLocationInfo.Default;
            });
        }

        private static bool FindAtDepth(string folder, int depth)
        {
            if (depth == 0)
                return File.Exists(Path.Combine(folder, WinPeImage));
            return Directory.GetDirectories(folder).Any(d => FindAtDepth(d, depth - 1));
        }

        public string GetWindowsAdkInstalledDefaultDirecoty()
        {
            string programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
            if (string.IsNullOrEmpty(programFiles))
                return null;
            string adk = Path.Combine(programFiles, "Windows Kits", "10", "Assessment and Deployment Kit");
            return Directory.Exists(adk) ? adk : null;
        }

        public IEnumerable<USBDriveInfo> GetRemovableDrives()
        {
            return DriveInfo.GetDrives()
                .Where(d => d.DriveType == DriveType.Removable && d.IsReady)
                .Select(d => new USBDriveInfo(d))
                .ToList();
        }
    }
}

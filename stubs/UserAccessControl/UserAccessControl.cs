// Stands for the Windows UAC helper that 045's BackupScheduler calls to start the upload agent as
// the standard (non-elevated) user of the desktop session; the shell token it needs is Windows
// only. Here every process already runs as the plain user, so the program is started as it is.
using System.Diagnostics;

namespace DorbeVex.Client.Library.Pinvoke
{
    public static class UserAccessControl
    {
        public static void CreateProcessAsStandardUser(string fileName, string arguments)
        {
            Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = false })?.Dispose();
        }
    }
}

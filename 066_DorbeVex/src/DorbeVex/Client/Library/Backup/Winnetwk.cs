using System.Runtime.InteropServices;

namespace DorbeVex.Client.Library.Backup
{
    /// <summary>
    /// Windows networking (mpr.dll) call that NetworkDriveInformation uses to reconnect a mapped
    /// drive; it returns a Win32 error code, 0 on success.
    /// </summary>
    internal static class Winnetwk
    {
        [DllImport("mpr.dll", CharSet = CharSet.Auto)]
        public static extern int WNetAddConnection2(ref NETRESOURCE netResource, string password, string username, CONNECT flags);
    }
}

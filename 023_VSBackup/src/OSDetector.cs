/*
 * Classifies the running Windows version from Environment.OSVersion so the snapshot copy can
 * choose between its Vista and XP paths.
 */
using System;

namespace VSBackup
{
    public class OSDetector
    {
        public static OSVersion GetWindowsVersion
        {
            get
            {
                OperatingSystem osInfo = Environment.OSVersion;
                // NT 5.1 maps to XP and 5.2 to Server 2003; any 6.x version is reported as Vista,
                // and everything else as Unsupported.
                if ((osInfo.Platform == PlatformID.Win32NT) && (osInfo.Version.Major == 5) && (osInfo.Version.Minor == 1))
                {
                    return OSVersion.WindowsXP;
                }
                else if ((osInfo.Platform == PlatformID.Win32NT) && (osInfo.Version.Major == 5) && (osInfo.Version.Minor == 2))
                {
                    return OSVersion.Windows2003Server;
                }
                else if ((osInfo.Platform == PlatformID.Win32NT) && (osInfo.Version.Major == 6))
                {
                    return OSVersion.WindowsVista;
                }
                else
                {
                    return OSVersion.Unsupported;
                }
            }
        }

        public static bool IsVista
        {
            get
            {
                OSVersion version = GetWindowsVersion;
                // Server 2003 and Unsupported both give false here.
                return (version == OSVersion.WindowsVista);
            }
        }
    }
}

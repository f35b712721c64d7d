using VALSAFEN.Contracts.Pelnotia.ProductActivation;

namespace System
{
    /// <summary>
    /// What the client reports about the platform it runs on (process and system bitness, Windows
    /// version).
    /// </summary>
    public static class PlatformCheck
    {
        public static bool Is64BitProcess
        {
            get { return Environment.Is64BitProcess; }
        }

        public static OsBits OperatingSystemBitness
        {
            get { return Environment.Is64BitOperatingSystem ? OsBits.x64 : OsBits.x32; }
        }

        public static bool IsWinXp()
        {
            var version = Environment.OSVersion;
            return version.Platform == PlatformID.Win32NT && version.Version.Major == 5;
        }

        public static bool IsWin10Os()
        {
            var version = Environment.OSVersion;
            return version.Platform == PlatformID.Win32NT && version.Version.Major == 10;
        }
    }
}

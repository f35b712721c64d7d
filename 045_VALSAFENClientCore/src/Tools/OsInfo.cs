using System;
using System.Runtime.InteropServices;

namespace VALSAFEN.Client.Core.Tools
{
    /// <summary>
    /// The Windows product type (workstation, domain controller, server) and suite mask that the
    /// client reports with its application info; both read from RtlGetVersion. Where that call is
    /// not there (not Windows), both are 0.
    /// </summary>
    public static class OsInfo
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct OSVERSIONINFOEX
        {
            public int dwOSVersionInfoSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
            public ushort wServicePackMajor;
            public ushort wServicePackMinor;
            public ushort wSuiteMask;
            public byte wProductType;
            public byte wReserved;
        }

        [DllImport("ntdll.dll")]
        private static extern int RtlGetVersion(ref OSVERSIONINFOEX versionInfo);

        private static readonly Lazy<OSVERSIONINFOEX> Version = new Lazy<OSVERSIONINFOEX>(() =>
        {
            var info = new OSVERSIONINFOEX { dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFOEX)) };
            try
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    RtlGetVersion(ref info);
                }
            }
            catch (Exception)
            {
                info = new OSVERSIONINFOEX();
            }
            return info;
        });

        public static long WinProductType => Version.Value.wProductType;

        public static long WinSuiteMask => Version.Value.wSuiteMask;
    }
}

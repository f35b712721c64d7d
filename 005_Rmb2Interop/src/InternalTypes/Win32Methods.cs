namespace Rmb2.Interop.InternalTypes
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;
    using NativeEnums;

    /// <summary>
    /// kernel32 functions the drive and volume queries use (Windows only).
    /// </summary>
    internal static class Win32Methods
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr CreateFileW(string fileName, [MarshalAs(UnmanagedType.U4)] FileAccess access,
            [MarshalAs(UnmanagedType.U4)] FileShare share, IntPtr securityAttributes,
            [MarshalAs(UnmanagedType.U4)] FileMode creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool DeviceIoControl(IntPtr device, uint ioControlCode, IntPtr inBuffer, uint inBufferSize,
            IntPtr outBuffer, uint outBufferSize, out uint bytesReturned, IntPtr overlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool CloseHandle(IntPtr handle);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr FindFirstVolumeW(StringBuilder volumeName, uint bufferLength);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool FindNextVolumeW(IntPtr findVolume, StringBuilder volumeName, uint bufferLength);

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool FindVolumeClose(IntPtr findVolume);

        [DllImport("kernel32.dll")]
        internal static extern ErrorModes SetErrorMode(ErrorModes mode);
    }

    /// <summary>
    /// Windows constants (winbase.h, winioctl.h) the queries use.
    /// </summary>
    internal static class Win32Constans
    {
        internal static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        internal const uint IOCTL_DISK_GET_DRIVE_GEOMETRY = 0x00070000;
        internal const uint IOCTL_DISK_GET_PARTITION_INFO = 0x00074004;
        internal const uint IOCTL_STORAGE_QUERY_PROPERTY = 0x002D1400;
    }

    /// <summary>
    /// DISK_GEOMETRY (winioctl.h).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct DISK_GEOMETRY
    {
        public long Cylinders;
        public MEDIA_TYPE MediaType;
        public uint TracksPerCylinder;
        public uint SectorsPerTrack;
        public uint BytesPerSector;
    }
}

using System;
using System.Runtime.InteropServices;
using System.Text;

namespace DorbeVex.Client.Library.Pinvoke
{
    /// <summary>
    /// The Windows calls of the client core: kernel32 file handles and the NTFS change journal
    /// (USN), ntdll structures, and shell32 folder, file-type and change notifications. They exist
    /// on Windows only; elsewhere a call fails when it is reached.
    /// </summary>
    public static class Win32Api
    {
        /// <summary>
        /// The user's video folder (the shell's My Videos), empty where it has none.
        /// </summary>
        public static string MyVideos => Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);

        public const uint GenericRead = 0x80000000;
        public const uint FileShareRead = 0x00000001;
        public const uint FileShareWrite = 0x00000002;
        public const uint OpenExisting = 3;
        public const uint FileFlagBackupSemantics = 0x02000000;
        public const uint FileAttributeSystem = 0x00000004;
        public const uint FileAttributeDirectory = 0x00000010;

        public const uint FSCTL_ENUM_USN_DATA = 0x000900b3;
        public const uint FSCTL_CREATE_USN_JOURNAL = 0x000900e7;
        public const uint FSCTL_QUERY_USN_JOURNAL = 0x000900f4;

        private static readonly IntPtr InvalidHandleValue = new IntPtr(-1);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr CreateFile(
            string lpFileName,
            uint dwDesiredAccess,
            uint dwShareMode,
            IntPtr lpSecurityAttributes,
            uint dwCreationDisposition,
            uint dwFlagsAndAttributes,
            IntPtr hTemplateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CloseHandle(IntPtr hObject);

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool DeviceIoControl(
            IntPtr hDevice,
            uint dwIoControlCode,
            IntPtr lpInBuffer,
            int nInBufferSize,
            out USN_JOURNAL_DATA lpOutBuffer,
            int nOutBufferSize,
            out uint lpBytesReturned,
            IntPtr lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool DeviceIoControl(
            IntPtr hDevice,
            uint dwIoControlCode,
            IntPtr lpInBuffer,
            int nInBufferSize,
            IntPtr lpOutBuffer,
            int nOutBufferSize,
            out uint lpBytesReturned,
            IntPtr lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetFileInformationByHandle(IntPtr hFile, out BY_HANDLE_FILE_INFORMATION lpFileInformation);

        [DllImport("kernel32.dll", EntryPoint = "RtlZeroMemory")]
        public static extern void ZeroMemory(IntPtr destination, int length);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern uint GetFinalPathNameByHandle(IntPtr hFile, StringBuilder lpszFilePath, uint cchFilePath, uint dwFlags);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern int SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, uint dwFlags, StringBuilder pszPath);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern void SHChangeNotify(int wEventId, int uFlags, string dwItem1, IntPtr dwItem2);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, SHGFI uFlags);

        /// <summary>
        /// The path with links and mount points resolved, without the "\\?\" prefix; the path
        /// itself when it cannot be opened.
        /// </summary>
        public static string GetFinalPathName(string path)
        {
            var handle = CreateFile(path, 0, FileShareRead | FileShareWrite, IntPtr.Zero, OpenExisting, FileFlagBackupSemantics, IntPtr.Zero);
            if (handle == InvalidHandleValue)
            {
                return path;
            }

            try
            {
                var result = new StringBuilder(1024);
                var length = GetFinalPathNameByHandle(handle, result, (uint)result.Capacity, 0);
                if (length == 0 || length >= result.Capacity)
                {
                    return path;
                }

                var finalPath = result.ToString();
                if (finalPath.StartsWith(@"\\?\UNC\", StringComparison.Ordinal))
                {
                    return @"\\" + finalPath.Substring(8);
                }

                return finalPath.StartsWith(@"\\?\", StringComparison.Ordinal) ? finalPath.Substring(4) : finalPath;
            }
            finally
            {
                CloseHandle(handle);
            }
        }

        /// <summary>
        /// What the shell tells about a file type (its name, icon) for the given extension or path.
        /// </summary>
        public static SHFILEINFO GetIconInfo(string path, SHGFI flags)
        {
            const uint FileAttributeNormal = 0x80;
            var info = new SHFILEINFO();
            SHGetFileInfo(path, FileAttributeNormal, ref info, (uint)Marshal.SizeOf(info), flags);
            return info;
        }

        [Flags]
        public enum SHGFI : uint
        {
            SHGFI_ICON = 0x000000100,
            SHGFI_DISPLAYNAME = 0x000000200,
            SHGFI_TYPENAME = 0x000000400,
            SHGFI_ATTRIBUTES = 0x000000800,
            SHGFI_LARGEICON = 0x000000000,
            SHGFI_SMALLICON = 0x000000001,
            SHGFI_USEFILEATTRIBUTES = 0x000000010
        }

        public enum SHCNE
        {
            SHCNE_UPDATEDIR = 0x00001000,
            SHCNE_ASSOCCHANGED = 0x08000000
        }

        public enum SHCNF
        {
            SHCNF_PATHW = 0x0005
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct USN_JOURNAL_DATA
        {
            public ulong UsnJournalID;
            public long FirstUsn;
            public long NextUsn;
            public long LowestValidUsn;
            public long MaxUsn;
            public ulong MaximumSize;
            public ulong AllocationDelta;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MFT_ENUM_DATA
        {
            public ulong StartFileReferenceNumber;
            public long LowUsn;
            public long HighUsn;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CREATE_USN_JOURNAL_DATA
        {
            public ulong MaximumSize;
            public ulong AllocationDelta;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct BY_HANDLE_FILE_INFORMATION
        {
            public uint FileAttributes;
            public System.Runtime.InteropServices.ComTypes.FILETIME CreationTime;
            public System.Runtime.InteropServices.ComTypes.FILETIME LastAccessTime;
            public System.Runtime.InteropServices.ComTypes.FILETIME LastWriteTime;
            public uint VolumeSerialNumber;
            public uint FileSizeHigh;
            public uint FileSizeLow;
            public uint NumberOfLinks;
            public uint FileIndexHigh;
            public uint FileIndexLow;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct OBJECT_ATTRIBUTES
        {
            public int Length;
            public IntPtr RootDirectory;
            public IntPtr ObjectName;
            public uint Attributes;
            public IntPtr SecurityDescriptor;
            public IntPtr SecurityQualityOfService;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct UNICODE_STRING
        {
            public short Length;
            public short MaximumLength;
            public IntPtr Buffer;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct FILE_STANDARD_INFORMATION
        {
            public long AllocationSize;
            public long EndOfFile;
            public uint NumberOfLinks;
            public byte DeletePending;
            public byte Directory;
        }

        /// <summary>
        /// One change-journal record (USN_RECORD_V2) read from unmanaged memory.
        /// </summary>
        public class USN_RECORD
        {
            private const int FileReferenceNumberOffset = 8;
            private const int ParentFileReferenceNumberOffset = 16;
            private const int FileAttributesOffset = 52;
            private const int FileNameLengthOffset = 56;
            private const int FileNameOffsetOffset = 58;

            public USN_RECORD(IntPtr record)
            {
                RecordLength = (uint)Marshal.ReadInt32(record);
                FileReferenceNumber = (ulong)Marshal.ReadInt64(record, FileReferenceNumberOffset);
                ParentFileReferenceNumber = (ulong)Marshal.ReadInt64(record, ParentFileReferenceNumberOffset);
                FileAttributes = (uint)Marshal.ReadInt32(record, FileAttributesOffset);
                int fileNameLength = Marshal.ReadInt16(record, FileNameLengthOffset);
                int fileNameOffset = Marshal.ReadInt16(record, FileNameOffsetOffset);
                FileName = Marshal.PtrToStringUni(new IntPtr(record.ToInt64() + fileNameOffset), fileNameLength / sizeof(char));
            }

            public uint RecordLength { get; }

            public ulong FileReferenceNumber { get; }

            public ulong ParentFileReferenceNumber { get; }

            public uint FileAttributes { get; }

            public string FileName { get; }
        }
    }
}

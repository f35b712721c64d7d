/*
 * NTFS-specific check results packed to one byte: four UInt64 counters followed by four one-byte
 * fields.
 */
using System;
using System.Runtime.InteropServices;

namespace Jalderia.Common
{
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct JalderiaCheckNtfsInfo
    {
        public UInt64 BytesPerLogFile;
        public UInt64 UsedMftRecords;
        public UInt64 FilesWithEa;
        public UInt64 BadFiles;
        /// <summary>
        /// U1 marshals each char as a single byte instead of a .NET char's two bytes, keeping each
        /// of these fields one byte wide in native memory.
        /// </summary>
        [MarshalAsAttribute(UnmanagedType.U1)]
        public char MajorVersion;
        [MarshalAsAttribute(UnmanagedType.U1)]
        public char MinorVersion;
        [MarshalAsAttribute(UnmanagedType.U1)]
        public char Dirty;
        [MarshalAsAttribute(UnmanagedType.U1)]
        public char Res;    // Reserved
    }
}

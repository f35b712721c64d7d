/*
 * Mirrors the Win32 NETINFOSTRUCT, which reports a network provider's version, status, handle,
 * type and printer and drive counts, with its fields in native order.
 */
using System;

namespace DorbeVex.Client.Library.Pinvoke {
    public struct  NETINFOSTRUCT {
        public uint cbStructure;
        public uint dwProviderVersion;
        public uint dwStatus;
        public uint dwCharacteristics;
        public IntPtr dwHandle;
        public ushort wNetType;
        public uint dwPrinters;
        public uint dwDrives;
    };
}

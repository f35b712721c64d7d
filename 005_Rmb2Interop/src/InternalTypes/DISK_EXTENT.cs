/*
 * Sequential layout of a disk number followed by two 64-bit values.
 */
namespace Rmb2.Interop.InternalTypes
{
    using System;

    internal struct DISK_EXTENT
    {
        public uint DiskNumber;
        public Int64 StartingOffset;
        public Int64 ExtentLength;
    }
}

/*
 * Sequential layout of two 64-bit values, two 32-bit values, a type byte and three flags.
 */
namespace Rmb2.Interop.InternalTypes
{
    using System;
    using System.Runtime.InteropServices;

    internal struct PARTITION_INFORMATION
    {
        public Int64 StartingOffset;
        public Int64 PartitionLength;
        public Int32 HiddenSectors;
        public Int32 PartitionNumber;
        public byte PartitionType;

        /// <summary>
        /// I1 makes each flag a single byte instead of the four-byte default for bool.
        /// </summary>
        [MarshalAs(UnmanagedType.I1)]
        public bool BootIndicator;

        [MarshalAs(UnmanagedType.I1)]
        public bool RecognizedPartition;

        [MarshalAs(UnmanagedType.I1)]
        public bool RewritePartition;
    }
}

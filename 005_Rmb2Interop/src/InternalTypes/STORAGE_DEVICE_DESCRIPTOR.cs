/*
 * Sequential layout: 32-bit version and size, two type bytes, two one-byte flags, four 32-bit
 * offsets, a bus type, a length and inline raw property bytes.
 */
namespace Rmb2.Interop.InternalTypes
{
    using System;
    using System.Runtime.InteropServices;
    using Rmb2.Interop.InternalTypes.NativeEnums;

    internal struct STORAGE_DEVICE_DESCRIPTOR
    {
        public uint Version;
        public uint Size;
        public byte DeviceType;
        public byte DeviceTypeModifier;

        /// <summary>
        /// U1 reads the flag as one byte, matching its single-byte native slot.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool RemovableMedia;
        
        [MarshalAs(UnmanagedType.U1)]
        public bool CommandQueueing;
        
        public uint VendorIdOffset;
        public uint ProductIdOffset;
        public uint ProductRevisionOffset;
        public uint SerialNumberOffset;
        public STORAGE_BUS_TYPE BusType;
        public uint RawPropertiesLength;
        
        /// <summary>
        /// Exactly 22 bytes are copied inline; anything past them in the native buffer is not read
        /// into this struct.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public byte[] RawDeviceProperties;
    }
}

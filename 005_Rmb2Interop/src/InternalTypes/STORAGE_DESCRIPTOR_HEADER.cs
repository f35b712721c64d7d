/*
 * Two 32-bit fields, version then size, in sequential layout.
 */
namespace Rmb2.Interop.InternalTypes
{
    using System;

    internal struct STORAGE_DESCRIPTOR_HEADER
    {
        public uint Version;
        public uint Size;
    }
}

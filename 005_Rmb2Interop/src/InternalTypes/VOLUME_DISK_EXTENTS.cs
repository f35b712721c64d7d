/*
 * Only one DISK_EXTENT follows the count inline, so only the first extent is marshaled into
 * Extents.
 */
namespace Rmb2.Interop.InternalTypes
{
    using System.Runtime.InteropServices;

    internal struct VOLUME_DISK_EXTENTS
    {
        public uint NumberOfDiskExtents;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public DISK_EXTENT[] Extents;
    }
}

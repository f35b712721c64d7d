/*
 * Holds the share mount settings: one 32-bit value, then path, user and password strings, each
 * copied inline into a fixed 260-character UTF-16 buffer whose last slot holds the NUL.
 */
namespace Rmb2.Interop.InternalTypes
{
    using System.Runtime.InteropServices;
    using Rmb2.Interop.PublicTypes;

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct NETWORK_SHARE_MOUNT_PARAMETERS_NativeCompatible
    {
        internal uint Mount_a_network_backup_storage_after_booting;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)Rmb2CoreDefinedConstants.MAX_PATH)]
        internal string Mount_path;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)Rmb2CoreDefinedConstants.MAX_PATH)]
        internal string User;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)Rmb2CoreDefinedConstants.MAX_PATH)]
        internal string Password;
    }
}

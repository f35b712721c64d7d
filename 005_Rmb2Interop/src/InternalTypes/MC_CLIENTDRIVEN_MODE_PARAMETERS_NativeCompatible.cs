/*
 * Holds the client-driven settings in native order: a 32-bit selector, a server name, a four-byte
 * address, an image string and two 32-bit values, each string copied into a fixed UTF-16 buffer.
 */
namespace Rmb2.Interop.InternalTypes
{
    using System.Runtime.InteropServices;
    using Rmb2.Interop.PublicTypes;

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct MC_CLIENTDRIVEN_MODE_PARAMETERS_NativeCompatible
    {
        internal uint Specifying_infrastructure_server_way;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)Rmb2CoreDefinedConstants.MAX_PATH)]
        internal string Server_name;

        /// <summary>
        /// Marshaled as exactly four one-byte values inline; a shorter managed array fails to
        /// marshal, and extra elements are not sent.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4, ArraySubType = UnmanagedType.I1)]
        internal byte[] Server_IP_address;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)Rmb2CoreDefinedConstants.MAX_PATH)]
        internal string Specify_image_to_deploy;

        internal uint Destination_Hard_Disk_number;

        internal uint Silent_mode_for_Unicast_Wizard;
    }
}

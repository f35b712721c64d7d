/*
 * Lays out the adapter settings read and written by Get/SetNetworkAdapterParameters: 32-bit option
 * values, three four-byte address arrays and fixed-width UTF-16 strings, in the order the native
 * struct declares them.
 */
namespace Rmb2.Interop.InternalTypes
{
    using System.Runtime.InteropServices;
    using Rmb2.Interop.PublicTypes;

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct NETWORK_ADAPTER_PARAMETERS_NativeCompatible
    {
        internal uint Connect_to_the_network_after_booting;

        internal uint Choose_network_adapter_to_use;

        internal uint Obtain_an_IP_way;

        internal uint Scan_LAN_adapters;

        /// <summary>
        /// sizeof(uint) is 4, so each address is four inline bytes; a shorter managed array fails
        /// to marshal.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = sizeof(uint))]
        internal byte[] IP_address;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = sizeof(uint))]
        internal byte[] Subnet_mask;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = sizeof(uint))]
        internal byte[] DNS;

        internal uint Use_time_server;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)Rmb2CoreDefinedConstants.MAX_PATH)]
        internal string Time_server;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)Rmb2CoreDefinedConstants.MAX_PATH)]
        internal string LookUpZone;

        internal uint SetHostName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)Rmb2CoreDefinedConstants.MAX_PATH)]
        internal string HostName;
    }
}

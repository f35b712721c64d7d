/*
 * Two native character buffers, storage and network driver lists, each followed by its length in
 * characters, as built by WinPeInjectDriverParameters.
 */
namespace Rmb2.Interop.InternalTypes
{
    using System;
    using System.Runtime.InteropServices;
    using Rmb2.Interop.PublicTypes;

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct WIN_PE_INJECT_DRIVER_PARAMETERS_NativeCompatible
    {
        internal IntPtr Storage_driver_list;

        internal uint Storage_driver_list_size;

        internal IntPtr Network_driver_list;

        internal uint Network_driver_list_size;
    }
}

/*
 * Carries a volume label inline, then a native character buffer and its length, the layout
 * exchanged by GetAddFileList and SetAddFileList.
 */
namespace Rmb2.Interop.InternalTypes
{
    using System;
    using System.Runtime.InteropServices;
    using Rmb2.Interop.PublicTypes;

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct ADD_FILE_LIST_NativeCompatible
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)Rmb2CoreDefinedConstants.MAX_PATH)]
        internal string Volume_label;

        internal IntPtr Add_file_list;

        internal uint Add_file_list_size;
    }
}

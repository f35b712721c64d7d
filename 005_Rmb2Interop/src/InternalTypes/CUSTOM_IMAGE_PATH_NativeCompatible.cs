/*
 * Pairs a 32-bit image type with a fixed 260-character UTF-16 path buffer, used by
 * SetCustomImagePath, GetCustomImagePath and CUSTOM_IMAGE_INFO.
 */
namespace Rmb2.Interop.InternalTypes
{
    using System.Runtime.InteropServices;
    using Rmb2.Interop.PublicTypes;

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct CUSTOM_IMAGE_PATH_NativeCompatible
    {
        internal uint Custom_image_type;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)Rmb2CoreDefinedConstants.MAX_PATH)]
        internal string Custom_image_path;
    }
}

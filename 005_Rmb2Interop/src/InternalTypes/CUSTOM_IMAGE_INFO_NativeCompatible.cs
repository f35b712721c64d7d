/*
 * Nests a custom image path struct inline, followed by three 32-bit values, in the order
 * GetCustomImageInfo reads from native memory.
 */
namespace Rmb2.Interop.InternalTypes
{
    using System.Runtime.InteropServices;
    using Rmb2.Interop.PublicTypes;

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct CUSTOM_IMAGE_INFO_NativeCompatible
    {
        internal CUSTOM_IMAGE_PATH_NativeCompatible Custom_image_path_struct;

        internal uint Custom_image_platform;

        internal uint Custom_image_architecture;

        internal uint Custom_image_valid;
    }
}

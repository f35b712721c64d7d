using System;
using System.Runtime.InteropServices;
using Rmb2.Interop.InternalTypes;
using Rmb2.Interop.PublicTypes.InteropEnums;

namespace Rmb2.Interop.PublicTypes
{
    /// <summary>
    /// A simple class that holds an information about custom Rmb2 image
    /// </summary>
    /// <remarks>
    /// <para>Usually you don't need to directly use this class as provided to you
    /// through other libraries methods</para>
    /// </remarks>
    public sealed class CustomImageInfo
    {
        /// <summary>
        /// Instantiates a new instance of this class derived from a native structure
        /// of type CUSTOM_IMAGE_INFO_NativeCompatible
        /// </summary>
        /// <param name="nativeStructure">Native structure of type
        /// CUSTOM_IMAGE_INFO_NativeCompatible</param>
        internal CustomImageInfo(CUSTOM_IMAGE_INFO_NativeCompatible nativeStructure)
        {
            // The nested path is built from its own native structure, and the enum fields below
            // throw through GetCheckedValue when the native value is not defined.
            CustomImagePath = new CustomImagePath(nativeStructure.Custom_image_path_struct);
            this.CustomImagePlatform = InteropHelper.GetCheckedValue<ImagePlatform>(
                nativeStructure.Custom_image_platform);
            this.CustomImageArchitecture = InteropHelper.GetCheckedValue<ImageArchitecture>(
                nativeStructure.Custom_image_architecture);
            // Any non-zero native value counts as valid.
            this.IsCustomImageValid = Convert.ToBoolean(nativeStructure.Custom_image_valid);
        }

        /// <summary>
        /// Location of an image on file system
        /// </summary>
        public CustomImagePath CustomImagePath { get; set; }

        /// <summary>
        /// Platform of an image
        /// </summary>
        public ImagePlatform CustomImagePlatform { get; set; }

        /// <summary>
        /// Architecture of an image
        /// </summary>
        public ImageArchitecture CustomImageArchitecture { get; set; }

        /// <summary>
        /// Boolean value that indicates if an image is valid and completed
        /// (e.g. Rmb2 image exists in it)
        /// </summary>
        public Boolean IsCustomImageValid { get; set; }

        /// <summary>
        /// Returns this object as native structure of type CUSTOM_IMAGE_INFO_NativeCompatible
        /// </summary>
        /// <returns></returns>
        internal CUSTOM_IMAGE_INFO_NativeCompatible GetNativeCopy()
        {
            // CustomImagePath is dereferenced here, so setting it to null makes this method throw
            // a NullReferenceException.
            CUSTOM_IMAGE_INFO_NativeCompatible copy = new CUSTOM_IMAGE_INFO_NativeCompatible()
            {
                Custom_image_path_struct = CustomImagePath.GetNativeCopy(),
                Custom_image_platform = (UInt32)CustomImagePlatform,
                Custom_image_architecture = (UInt32)CustomImageArchitecture,
                Custom_image_valid = Convert.ToUInt32(IsCustomImageValid)
            };
            return copy;
        }
    }
}

/*
 * Mirrors the native init settings passed whole by GetRMBInitParameters and SetRMBInitParameters.
 * The runtime copies each field in declared order: 32-bit values, strings copied inline into fixed
 * UTF-16 buffers, and three one-byte flags. Any change to a field's order, type or buffer width
 * shifts every later offset and has to match the native struct.
 */
namespace Rmb2.Interop.InternalTypes
{
    using System.Runtime.InteropServices;
    using Rmb2.Interop.PublicTypes;

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct RMB_INIT_PARAMETERS_NativeCompatible
    {
        internal uint platform;

        internal uint find_source_image_manual;

        /// <summary>
        /// Holds 261 UTF-16 characters, so up to 260 characters plus the terminating NUL fit;
        /// longer strings are truncated.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 261)]
        internal string source_image;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 261)]
        internal string product_path;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 261)]
        internal string product_path2;

        internal uint target_type;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 261)]
        internal string target;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 261)]
        internal string target_name;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 261)]
        internal string log_file;

        internal uint InstallDotNetParam;

        internal uint SearchForWAIK;

        /// <summary>
        /// Sized by MAX_PATH, 260, one character narrower than the 261-character fields around it.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)Rmb2CoreDefinedConstants.MAX_PATH)]
        internal string LocaleWINPE;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 261)]
        internal string winpe_files_path;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 261)]
        internal string SavedCustomConfigurationName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 261)]
        internal string SavedCustomConfigurationPath;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 261)]
        internal string pathToPXE;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)Rmb2CoreDefinedConstants.MAX_PATH)]
        internal string pathToWAIK_ADK;

        /// <summary>
        /// One byte each rather than the four-byte default for bool.
        /// </summary>
        [MarshalAs(UnmanagedType.I1)]
        internal bool CreateSecondVolume;

        [MarshalAs(UnmanagedType.I1)]
        internal bool KeepLayout;
        
        [MarshalAs(UnmanagedType.I1)]
        internal bool RunFromStick;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 261)]
        internal string StickRootFiles;
    }
}

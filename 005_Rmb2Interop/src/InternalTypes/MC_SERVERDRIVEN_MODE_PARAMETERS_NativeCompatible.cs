/*
 * Holds the server-driven settings in native order: a session ID string, a disk number, four
 * 32-bit option values and a script path, each string a fixed 260-character UTF-16 buffer.
 */
namespace Rmb2.Interop.InternalTypes
{
    using System.Runtime.InteropServices;
    using Rmb2.Interop.PublicTypes;

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct MC_SERVERDRIVEN_MODE_PARAMETERS_NativeCompatible
    {
        /// <summary>
        /// ByValTStr keeps room for the terminating NUL, so strings longer than 259 characters are
        /// cut.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)Rmb2CoreDefinedConstants.MAX_PATH)]
        internal string Set_session_ID_for_the_Server_driving_mode;

        internal uint Destination_Hard_Disk_number;

        internal uint Clear_the_hard_disk_before_deployment;

        internal uint Hide_partitions_after_deployment;

        internal uint Check_the_system_integrity_after_deployment;

        internal uint Do_UEFI_NVRAM_fixup_after_deployment;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)Rmb2CoreDefinedConstants.MAX_PATH)]
        internal string Assign_custom_psl_script_to_execute_before_deployment;
    }
}

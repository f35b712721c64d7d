/*
 * Lays out the launcher menu settings as 32-bit values plus a pointer and count for the custom
 * script buffer, as exchanged through Get/SetLauncherMenuParameters.
 */
namespace Rmb2.Interop.InternalTypes
{
    using System;

    internal struct LAUNCHER_MENU_PARAMETERS_NativeCompatible
    {
        internal uint Server_driving_mode;

        internal uint Client_driving_mode;

        /// <summary>
        /// Pointer-sized, so the struct's total size and every later field offset differ between
        /// 32-bit and 64-bit processes.
        /// </summary>
        internal IntPtr Run_custom_script;

        internal uint Run_custom_script_size;

        internal uint Manual_mode;

        internal uint HDM;

        internal uint Simple_Restore_Wizard;

        internal uint Network_Configurator;

        internal uint Load_driver;

        internal uint Log_Collector;

        internal uint Command_prompt;

        internal uint Reboot;

        internal uint Shutdown;

        internal uint Set_default_item_to_start_automatically_after_delay;

        internal uint Default_item;

        internal uint Delay;
    }
}

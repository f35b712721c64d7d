namespace Rmb2.Interop.PublicTypes
{
    using System;
    using System.Runtime.InteropServices;
    using InternalTypes;
    using InteropEnums;

    /// <summary>
    /// The launcher menu of the recovery environment: which items it shows, the custom script it
    /// runs, and the item started after the delay.
    /// </summary>
    public sealed class LauncherMenuParameters : RmbObject
    {
        internal LauncherMenuParameters(LAUNCHER_MENU_PARAMETERS_NativeCompatible nativeStructure)
        {
            ServerDrivingMode = InteropHelper.GetCheckedValue<WorkingMode>(nativeStructure.Server_driving_mode);
            ClientDrivingMode = InteropHelper.GetCheckedValue<WorkingMode>(nativeStructure.Client_driving_mode);
            // The script is read up to its first null, from the buffer the engine filled.
            RunCustomScript = new string(InteropHelper.GetCharArrayValuesFromPointer(
                nativeStructure.Run_custom_script, (int)nativeStructure.Run_custom_script_size)).Split('\0')[0];
            ManualMode = InteropHelper.GetCheckedValue<WorkingMode>(nativeStructure.Manual_mode);
            Hdm = InteropHelper.GetCheckedValue<WorkingMode>(nativeStructure.HDM);
            SimpleRestoreWizard = InteropHelper.GetCheckedValue<WorkingMode>(nativeStructure.Simple_Restore_Wizard);
            NetworkConfigurator = InteropHelper.GetCheckedValue<WorkingMode>(nativeStructure.Network_Configurator);
            LoadDriver = InteropHelper.GetCheckedValue<WorkingMode>(nativeStructure.Load_driver);
            LogCollector = InteropHelper.GetCheckedValue<WorkingMode>(nativeStructure.Log_Collector);
            CommandPrompt = InteropHelper.GetCheckedValue<WorkingMode>(nativeStructure.Command_prompt);
            Reboot = InteropHelper.GetCheckedValue<WorkingMode>(nativeStructure.Reboot);
            Shutdown = InteropHelper.GetCheckedValue<WorkingMode>(nativeStructure.Shutdown);
            StartDefaultItemAfterDelay = InteropHelper.GetCheckedValue<WorkingMode>(nativeStructure.Set_default_item_to_start_automatically_after_delay);
            DefaultItem = nativeStructure.Default_item;
            Delay = nativeStructure.Delay;
        }

        public WorkingMode ServerDrivingMode { get; set; }
        public WorkingMode ClientDrivingMode { get; set; }
        public string RunCustomScript { get; set; }
        public WorkingMode ManualMode { get; set; }
        public WorkingMode Hdm { get; set; }
        public WorkingMode SimpleRestoreWizard { get; set; }
        public WorkingMode NetworkConfigurator { get; set; }
        public WorkingMode LoadDriver { get; set; }
        public WorkingMode LogCollector { get; set; }
        public WorkingMode CommandPrompt { get; set; }
        public WorkingMode Reboot { get; set; }
        public WorkingMode Shutdown { get; set; }
        public WorkingMode StartDefaultItemAfterDelay { get; set; }
        public uint DefaultItem { get; set; }
        public uint Delay { get; set; }

        public override void Save()
        {
            RmbEngine.SetLauncherMenuParameters(this);
        }

        /// <summary>
        /// The script goes in an HGlobal buffer with a closing null, which the caller frees.
        /// </summary>
        internal LAUNCHER_MENU_PARAMETERS_NativeCompatible GetNativeCopy()
        {
            char[] script = ((RunCustomScript ?? string.Empty) + "\0").ToCharArray();
            var nativeStructure = new LAUNCHER_MENU_PARAMETERS_NativeCompatible
            {
                Server_driving_mode = (uint)ServerDrivingMode,
                Client_driving_mode = (uint)ClientDrivingMode,
                Run_custom_script = Marshal.AllocHGlobal(Marshal.SystemDefaultCharSize * script.Length),
                Run_custom_script_size = (uint)script.Length,
                Manual_mode = (uint)ManualMode,
                HDM = (uint)Hdm,
                Simple_Restore_Wizard = (uint)SimpleRestoreWizard,
                Network_Configurator = (uint)NetworkConfigurator,
                Load_driver = (uint)LoadDriver,
                Log_Collector = (uint)LogCollector,
                Command_prompt = (uint)CommandPrompt,
                Reboot = (uint)Reboot,
                Shutdown = (uint)Shutdown,
                Set_default_item_to_start_automatically_after_delay = (uint)StartDefaultItemAfterDelay,
                Default_item = DefaultItem,
                Delay = Delay,
            };
            Marshal.Copy(script, 0, nativeStructure.Run_custom_script, script.Length);
            return nativeStructure;
        }
    }
}

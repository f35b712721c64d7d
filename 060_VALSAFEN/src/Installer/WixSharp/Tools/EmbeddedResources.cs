// Automatically generated file
namespace VALSAFEN.Installer.WixSharp.Tools {
    /// <summary>
    ///  Interface definition for EmbeddedResources
    /// </summary>
    public abstract class EmbeddedResources {
        /// <summary>
        /// Each member returns one user-facing string. A non-abstract locale subclass must override
        /// all thirteen, so adding an entry here means adding it to every subclass, or that
        /// subclass will not compile.
        /// </summary>
        public abstract string AlreadyInstalledWarningMessage { get; }
        public abstract string CantStartNetFrameworkInstallationMessage { get; }
        /// <summary>
        /// The shown subclasses return this text with a {0} format item, so callers must pass it
        /// through string.Format with one argument.
        /// </summary>
        public abstract string CustomSilentBA_OnExecutePackageComplete__NET_Framework_installation_process_was_unsuccessful { get; }
        public abstract string CustomSilentBA_OnExecutePackageComplete_Please_restart_manually_in_order_to_finish_installation { get; }
        public abstract string CustomSilentBA_OnExecutePackageComplete_There_is_a_problem_with_computer_restart__Please_restart_manually_ { get; }
        public abstract string CustomSilentBA_OnExecutePackageComplete_You_have_to_restart_your_computer_to_finish_installation__Restart_now_ { get; }
        public abstract string CustomSilentBA_TryCheckForDotNetFrameworkVersion_Installation_Error { get; }
        public abstract string DowngradeWarningMessage { get; }
        public abstract string MsgBoxWarningCaption { get; }
        public abstract string CancelBtn_Text { get; }
        public abstract string RestartRequiredAfterInstall_Text { get; }
        /// <summary>
        /// This text also carries a {0} format item. The progress dialog fills it with
        /// InstallerConstants.MinDotnetFrameworkVersion when it loads.
        /// </summary>
        public abstract string RequiresNetFrameworkText { get; }
        public abstract string DownloadAndInstallButtonText { get; }
    }
}

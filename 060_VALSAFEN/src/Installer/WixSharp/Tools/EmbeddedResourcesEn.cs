// Automatically generated file
namespace VALSAFEN.Installer.WixSharp.Tools {
    /// <summary>
    ///  Interface implemented class for English locale.
    /// </summary>
    public class EmbeddedResourcesEn : EmbeddedResources {
        /// <summary>
        /// Each override returns a fixed English literal. The \r\n inside a string splits the
        /// message box or label text onto two lines, and the Spanish class keeps its breaks in the
        /// same messages.
        /// </summary>
        public override string AlreadyInstalledWarningMessage {
            get {
                return "This version of application is already installed on this computer.\r\nInstallation is cancelled.";
            }
        }
        public override string CantStartNetFrameworkInstallationMessage {
            get {
                return "Can\'t start the .NET Framework installation";
            }
        }
        public override string CustomSilentBA_OnExecutePackageComplete__NET_Framework_installation_process_was_unsuccessful {
            get {
                // {0} is the only format item here. Any literal brace added to this text would
                // have to be doubled, or string.Format throws a FormatException.
                return ".NET Framework installation process was unsuccessful. \r\nPlease try to install the required version of the .NET Framework manually and then run the installation of the {0} again.";
            }
        }
        public override string CustomSilentBA_OnExecutePackageComplete_Please_restart_manually_in_order_to_finish_installation {
            get {
                return "Please restart manually in order to finish installation";
            }
        }
        public override string CustomSilentBA_OnExecutePackageComplete_There_is_a_problem_with_computer_restart__Please_restart_manually_ {
            get {
                return "There is a problem with computer restart. Please restart manually.";
            }
        }
        public override string CustomSilentBA_OnExecutePackageComplete_You_have_to_restart_your_computer_to_finish_installation__Restart_now_ {
            get {
                return "You have to restart your computer to finish installation. Restart now?";
            }
        }
        public override string CustomSilentBA_TryCheckForDotNetFrameworkVersion_Installation_Error {
            get {
                return "Installation Error";
            }
        }
        public override string DowngradeWarningMessage {
            get {
                return "A newer version of application is already installed on this computer.\r\nIf you wish to install this version, please uninstall the existing version first.";
            }
        }
        public override string MsgBoxWarningCaption {
            get {
                return "Installer Information";
            }
        }
        public override string CancelBtn_Text {
            get {
                // The progress dialog assigns this to its Cancel button when it loads, replacing
                // the designer caption.
                return "Cancel";
            }
        }
        public override string RestartRequiredAfterInstall_Text {
            get {
                // The text matches the designer default of the progress dialog's explanation
                // label. OnLoad assigns this value to that label at run time.
                return "After .Net Framework is installed, restart your computer to continue installing the app.\r\nNote: Once the installation of .NET Framework starts, you will not be able to cancel it.";
            }
        }
        public override string RequiresNetFrameworkText {
            get {
                // The progress dialog formats this with
                // InstallerConstants.MinDotnetFrameworkVersion in OnLoad. The designer default for
                // that label is this text with no version and no format item.
                return "This app requires .NET Framework {0}";
            }
        }
        public override string DownloadAndInstallButtonText {
            get {
                // When the progress dialog loads, this replaces the OK button's designer caption.
                // That button has a fixed 179 by 28 pixel size, so a much longer caption may not
                // fit.
                return "Download and Install";
            }
        }
    }
}

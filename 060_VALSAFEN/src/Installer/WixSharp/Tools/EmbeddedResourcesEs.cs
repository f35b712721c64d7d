// Automatically generated file
namespace VALSAFEN.Installer.WixSharp.Tools {
    /// <summary>
    ///  Interface implemented class for Spanish locale.
    /// </summary>
    public class EmbeddedResourcesEs : EmbeddedResources {
        /// <summary>
        /// Each override returns the Spanish form of the matching English message. The \r\n breaks
        /// sit in the same messages as in the English class, so message boxes split at the same
        /// points.
        /// </summary>
        public override string AlreadyInstalledWarningMessage {
            get {
                return "Esta versión de la aplicación ya está instalada en este ordenador.\r\nLa instalación se ha cancelado.";
            }
        }
        public override string CantStartNetFrameworkInstallationMessage {
            get {
                return "No se puede comenzar la instalación de .NET Framework";
            }
        }
        public override string CustomSilentBA_OnExecutePackageComplete__NET_Framework_installation_process_was_unsuccessful {
            get {
                // The single {0} format item must stay, as in the English text, because callers
                // format this string with one argument. A literal brace would need doubling, or
                // string.Format throws a FormatException.
                return "El proceso de instalación de .NET Framework no ha tenido éxito. \r\nPor favor, intente instalar la versión necesaria de .NET Framework manualmente y, después, vuelva a llevar a cabo la instalación de {0}.";
            }
        }
        public override string CustomSilentBA_OnExecutePackageComplete_Please_restart_manually_in_order_to_finish_installation {
            get {
                return "Por favor, reinicie manualmente para terminar la instalación";
            }
        }
        public override string CustomSilentBA_OnExecutePackageComplete_There_is_a_problem_with_computer_restart__Please_restart_manually_ {
            get {
                return "Hay un problema con el reinicio del ordenador. Por favor, reinicie manualmente.";
            }
        }
        public override string CustomSilentBA_OnExecutePackageComplete_You_have_to_restart_your_computer_to_finish_installation__Restart_now_ {
            get {
                return "Tiene que reiniciar su ordenador para finalizar la instalación. ¿Reiniciar ahora?";
            }
        }
        public override string CustomSilentBA_TryCheckForDotNetFrameworkVersion_Installation_Error {
            get {
                return "Error en la instalación";
            }
        }
        public override string DowngradeWarningMessage {
            get {
                return "Ya hay una versión más nueva de la aplicación instalada en este ordenador.\r\nSi quiere instalar esta versión, por favor, desinstale la versión existente antes.";
            }
        }
        public override string MsgBoxWarningCaption {
            get {
                return "Información del instalador";
            }
        }
        public override string CancelBtn_Text {
            get {
                // The progress dialog assigns this to its Cancel button in OnLoad, replacing the
                // designer caption.
                return "Cancelar";
            }
        }
        public override string RestartRequiredAfterInstall_Text {
            get {
                return "Después de instalar .Net Framework, reinicie su ordenador para seguir instalando la aplicación.\r\nNota: cuando comience la instalación de .NET Framework, no podrá cancelarla.";
            }
        }
        public override string RequiresNetFrameworkText {
            get {
                // The progress dialog's OnLoad formats this with the minimum .NET Framework
                // version, so {0} must remain.
                return "Esta aplicación requiere .NET Framework {0}";
            }
        }
        public override string DownloadAndInstallButtonText {
            get {
                // This caption goes on the OK button, which has a fixed 179 by 28 pixel size in
                // the designer. A longer translation could be clipped.
                return "Descargar e instalar";
            }
        }
    }
}

using System.Configuration;

namespace CalnoNo.Properties {


	[global::System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
	internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
	}
}

using System.Configuration;

namespace CalnoNo.Properties {


	[global::System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
	internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
	}
}

/*
 * MSI-launch step that adds separate installer parameters. Its environment-variable resolution is
 * empty, so no field gets expanded.
 */
using System.Xml.Serialization;


namespace Updater.UpdateLogics
{
	public class UpdateLogicRunMSI : UpdateLogicRunBase
	{
		public string InstallerCommandLineParameters
		{
			get;
			set;
		}

		public override void ResolveEnvironmentVariables()
		{
		}
	}
}

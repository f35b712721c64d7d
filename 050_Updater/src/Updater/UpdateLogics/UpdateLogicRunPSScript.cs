/*
 * Script step that derives from the base directly, so it has no parameters, no signature settings
 * and nothing to expand.
 */
using System.Xml.Serialization;


namespace Updater.UpdateLogics
{
	public class UpdateLogicRunPSScript : UpdateLogicBase
	{
		public override void ResolveEnvironmentVariables()
		{
		}
	}
}

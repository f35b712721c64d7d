/*
 * Executable-launch step. Its environment-variable resolution is empty and expands nothing.
 */
using System.Xml.Serialization;


namespace Updater.UpdateLogics
{
    public class UpdateLogicRunEXE : UpdateLogicRunBase
    {
		public override void ResolveEnvironmentVariables()
		{
		}
    }
}

/*
 * Abstract base for update steps. The XmlInclude list lets XmlSerializer read and write the five
 * subclasses through a base-typed property.
 */
using System;
using System.Xml.Serialization;


namespace Updater.UpdateLogics
{
	[XmlInclude(typeof(UpdateLogicZipBundle))]
	[XmlInclude(typeof(UpdateLogicCopyFile))]
	[XmlInclude(typeof(UpdateLogicRunMSI))]
	[XmlInclude(typeof(UpdateLogicRunEXE))]
	[XmlInclude(typeof(UpdateLogicRunPSScript))]
	public abstract class UpdateLogicBase
	{
		public abstract void ResolveEnvironmentVariables();

		protected string ResolveEnvironmentVariablesInPath(string path)
		{
			if (path != null)
			{
				return Environment.ExpandEnvironmentVariables(path);
			}
			// A null path comes back as empty, so callers never receive null.
			return string.Empty;
		}
	}
}

/*
 * Copy-file update step with a target directory and file name. Only the directory has its
 * environment variables expanded.
 */
using System;
using System.Xml.Serialization;


namespace Updater.UpdateLogics
{
	public class UpdateLogicCopyFile : UpdateLogicBase
	{
		public String CopyToDirectory
		{
			get;
			set;
		}

		public String TargetFileName
		{
			get;
			set;
		}

		public override void ResolveEnvironmentVariables()
		{
			// A null directory becomes an empty string here.
			CopyToDirectory = ResolveEnvironmentVariablesInPath(CopyToDirectory);
		}
	}
}

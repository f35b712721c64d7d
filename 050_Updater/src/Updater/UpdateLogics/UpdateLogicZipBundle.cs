/*
 * Zip-bundle step holding an unpack destination path, whose environment variables are expanded in
 * place.
 */
using System;
using System.Xml.Serialization;


namespace Updater.UpdateLogics
{
	public class UpdateLogicZipBundle : UpdateLogicBase
	{
		public String UnpackToPath
		{
			get;
			set;
		}

		public override void ResolveEnvironmentVariables()
		{
			UnpackToPath = ResolveEnvironmentVariablesInPath(UnpackToPath);
		}
	}
}

/*
 * Writes the embedded AlphaFS library into the application's base directory when absent; an
 * existing file is never overwritten.
 */
using System;
using System.IO;
using VALSAFEN.Client.Core.Properties;

namespace VALSAFEN.Client.Core.Tools
{
	public static class AlphaFSResolver
	{
		public static void Resolve()
		{
			var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "alphafs.dll");
			if (!File.Exists(path))
			{
				File.WriteAllBytes(path, Resources.AlphaFS);
			}
		}
	}
}

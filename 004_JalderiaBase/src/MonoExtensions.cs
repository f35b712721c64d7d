/*
 * Returns a file's version string; on Mono, when FileVersion is empty, it builds the string from
 * the four numeric parts.
 */
using System;
using System.Diagnostics;

namespace Jalderia.Base
{
	public static class MonoExtensions
	{
		public static string GetFileVersion_MonoFix(this FileVersionInfo fv)
		{
			if (String.IsNullOrEmpty(fv.FileVersion) && Type.GetType("Mono.Runtime") != null)
			{
				if (fv.FileMajorPart != 0 || fv.FileMinorPart != 0 || fv.FileBuildPart != 0 || fv.FilePrivatePart != 0)
					return String.Format("{0}.{1}.{2}.{3}", fv.FileMajorPart, fv.FileMinorPart, fv.FileBuildPart, fv.FilePrivatePart);
				return null;
			}

			return fv.FileVersion;
		}
	}
}

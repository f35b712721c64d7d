/*
 * Turns a file path or extension into the type name that ImageService reports. Each answer is
 * cached by extension with case ignored, so only the first lookup of an extension calls
 * ImageService.
 */
using System.Collections.Generic;
using DorbeVex.Client.Library.UI;
using DorbeVex.Common;
using System;
using System.Linq.Expressions;
using System.IO;

namespace DorbeVex.Client.Library.Core
{
	public static class FileInfoService
	{
		private static readonly Dictionary<string, string> extensions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public static string GetFileTypeByPath(string filename)
		{

			// A name with no extension, such as README, yields an empty extension and so an empty
			// result.
			if (!String.IsNullOrEmpty(filename))
			{
				return GetFileTypeByExtension(Path.GetExtension(filename));
			}
			return string.Empty;

		}

		public static string GetFileTypeByExtension(string extension)
		{
			if (String.IsNullOrEmpty(extension))
			{
				return string.Empty;
			}

			string fileType;

			if (extensions.TryGetValue(extension, out fileType))
			{
				return fileType;
			}
			
			fileType = ImageService.GetIconInfo(extension, ImageService.SHGFI.TypeName | ImageService.SHGFI.UseFileAttributes).szTypeName;
			extensions.Add(extension, fileType);

			return fileType;
		}
	}
}

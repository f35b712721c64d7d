using System.Collections.Generic;
using Alphaleonis.Win32.Filesystem;
using JetBrains.Annotations;

namespace System.IO
{
    /// <summary>
    ///     Provides standard System.IO.Path methods with support for path lengths > 260 characters.
    /// </summary>
    public static class XPath
    {
		/// <summary>
		/// Returns the file name of the path, or an empty string instead of null.
		/// </summary>
		[NotNull]
		public static string GetFileName(string path)
		{
			// Null results become empty strings, so callers never get null.
			return Alphaleonis.Win32.Filesystem.Path.GetFileName(path).ToStringOrEmpty();
		}

		[NotNull]
		public static string GetDirectoryName(string path)
		{
			return Alphaleonis.Win32.Filesystem.Path.GetDirectoryName(path).ToStringOrEmpty();
		}

		[NotNull]
		public static string GetPathRoot(string path)
		{
			return Alphaleonis.Win32.Filesystem.Path.GetPathRoot(path).ToStringOrEmpty();
		}

	/// <summary>
	///     Перебрать информацию о путях к папкам и файлам, с проверкой наличия и добавлением маски домашнего каталога пользователя, если знак '~' присутствует.
	/// </summary>
	/// <param name="paths">Информация о путях к папкам или файлам для архивации.</param>
	[NotNull]
	public static IEnumerable<string> HandlePlaceHolders([CanBeNull] this IEnumerable<string> paths, [CanBeNull] string pathToUserProfile)
		{
			if (paths != null)
			{
				// Backslashes are trimmed from both ends, e.g. "C:\Users\a\" with "~\Docs" gives
				// "C:\Users\a\Docs". No separator is added, so "~Docs" gives "C:\Users\aDocs".
				string pathToProfile = pathToUserProfile?.Trim(@"\".ToCharArray());

				bool isRoot = string.IsNullOrEmpty(pathToProfile);

				foreach (var sourcePath in paths)
				{
					if (sourcePath != null && sourcePath.StartsWith("~", StringComparison.OrdinalIgnoreCase))
					{
						if (!isRoot)
						{
							yield return pathToProfile + sourcePath.Remove(0, "~".Length);
						}
					}
					else
					{
						yield return sourcePath;
					}
				}
			}
		}

    }
}

namespace VALSAFEN.Client.Core.Engines.Tools
{
	internal static class DataUnitHelper
	{
		/// <summary>
		/// Remove everything before the drive letter (e.g. "\\?\" in "\\?\C:\")
		/// </summary>
		public static string TrimStartSystemName(this string path)
		{
			if (string.IsNullOrEmpty(path)) return path;

			// Keeps the character before the first colon, the drive letter. A colon at index 0
			// makes Substring throw.
			int pos = path.IndexOf(':');
			return pos == -1 
				? path 
				: path.Substring(pos - 1);
		}
	}
}

/*
 * Matches nodes whose Path ends with a dot and one of the given extensions, ignoring case, through
 * one regex built once in the constructor.
 */
using System;
using System.Text.RegularExpressions;

using CalnoNo.Domain;
using DorbeVex.Common;

namespace CalnoNo
{
	/// <summary>
	/// Filter of files by extensions
	/// </summary>
	public class MediaFilter
	{
		readonly Regex regex;
		readonly string[] extensions;
		const string patternFormat = @"\.(?i:)(?:{0})$";
		
		public MediaFilter(params string[] extensions) {
			
			Guard.AgainstNull(extensions, "extensions");
			
			this.extensions = extensions;
			this.regex = CreateRegex(extensions);
		}
		
		public virtual bool IsMatch(Node node) {
			return regex.IsMatch(node.Path);
		}
		
		public string[] Extensions
		{
			get { return extensions; }
		}
		
		static Regex CreateRegex(string[] extensions)
		{
			// Extensions are joined with | unescaped, so ("mp3", "avi") gives \.(?i:)(?:mp3|avi)$,
			// and each item is read as a regex fragment.
			return new Regex(string.Format(patternFormat, string.Join("|", extensions)), RegexOptions.IgnoreCase);
		}
		
		public override string ToString() {
			return string.Join(", ", extensions);
		}
	}
}

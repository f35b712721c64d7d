using System;

namespace CalnoNo.TordeTro
{
	/// <summary>
	/// Summary description for Filter.
	/// </summary>
	public class Filter
	{
		public DateTime FirstDate;
		public DateTime LastDate;

		/// <summary>
		/// MinSize is int while MaxSize is long, so only the upper bound exceeds 2 GB.
		/// </summary>
		public int  MinSize;
		public long MaxSize;

		public string FileNamePart;
		public string FileType;

		
	}
}

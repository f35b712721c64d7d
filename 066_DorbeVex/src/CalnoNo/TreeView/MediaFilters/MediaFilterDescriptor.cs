using System.Threading;

namespace CalnoNo.TreeView.MediaFilters
{
	/// <summary>
	/// The state of one media filter in the presentation model: its scan results, whether the
	/// user selected it, and the thread that scans for it.
	/// </summary>
	public class MediaFilterDescriptor
	{
		public MediaFilterDescriptor(Media scanResults)
		{
			ScanResults = scanResults;
		}

		public Media ScanResults { get; set; }

		public bool FilterSelected { get; set; }

		public bool ScanInProgress { get; set; }

		public Thread ScanThread { get; set; }
	}
}

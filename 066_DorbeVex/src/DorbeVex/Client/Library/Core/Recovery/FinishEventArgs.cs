/*
 * Carries a completion message and a DownloadResult to finish-event handlers. Both are set in the
 * constructor and only read afterwards.
 */
using System;

namespace DorbeVex.Client.Library.Core.Recovery
{
	public class FinishEventArgs : EventArgs
	{
		public FinishEventArgs(string info, DownloadResult result)
		{
			this.info = info;
			this.result = result;
		}

		public string Info
		{
			get { return info; }
		}
		private readonly string info;

		public DownloadResult Result
		{
			get { return result; }
		}
		private readonly DownloadResult result;
	}
}

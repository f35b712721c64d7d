using System;

namespace CalnoNo.Recovery
{
	/// <summary>
	/// Carries the result of a finished recovery to FinishRecoverHandler.
	/// </summary>
	public class FinishRecoverEventArgs : EventArgs
	{
		private readonly RecoverResult result;

		public FinishRecoverEventArgs(RecoverResult result)
		{
			this.result = result;
		}

		public RecoverResult Result
		{
			get { return result; }
		}
	}
}

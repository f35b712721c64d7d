using System.Threading;

namespace VALSAFEN.UpdateNotifier
{
	public partial class Update
	{
		/// <summary>
		/// The progress window's Cancel (or its closing): cancels the running update.
		/// </summary>
		private void VmOnCancel(CancellationTokenSource cancelTokenSource)
		{
			cancelTokenSource.Cancel();
		}
	}
}

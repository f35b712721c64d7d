using System;
using System.Windows.Forms;
using VALSAFEN.Client.Core.AccountManagement;

namespace ValleLin
{
	/// <summary>
	/// Ends ValleLin when core code asks for it (a multi-factor sign-in that is no longer valid): the
	/// message is logged and shown once, then the message loop of the client ends. Later calls only
	/// report that the application is terminated.
	/// </summary>
	internal sealed class AppTerminator : IAppTerminator
	{
		private readonly object _sync = new object();

		public bool IsApplicationTerminated { get; private set; }

		public void TerminateApp(string errorMsg)
		{
			lock (_sync)
			{
				if (IsApplicationTerminated)
					return;
				IsApplicationTerminated = true;
			}

			SysLog.Warn("{0}", errorMsg);
			MessageBox.Show(errorMsg, String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
			Application.Exit();
		}
	}
}

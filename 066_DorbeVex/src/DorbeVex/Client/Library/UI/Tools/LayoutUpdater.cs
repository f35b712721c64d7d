using System;
using System.Windows.Forms;

namespace DorbeVex.Client.Library.UI.Tools
{
	/// <summary>
	/// Use in a using block: list and tree views get BeginUpdate/EndUpdate, any other control
	/// SuspendLayout/ResumeLayout, and Dispose must be paired exactly once.
	/// </summary>
	public sealed class LayoutUpdater : IDisposable
	{
		private readonly Control control;

		private readonly ListView listView;

		private readonly TreeView treeView;

		public LayoutUpdater(Control control)
		{
			Guard.AgainstNull<Control>(control, o.gm(730802170));
			this.listView = (control as ListView);
			this.treeView = (control as TreeView);
			if (this.listView != null)
			{
				this.listView.BeginUpdate();
				return;
			}
			if (this.treeView != null)
			{
				this.treeView.BeginUpdate();
				return;
			}
			// The control field is only set on this path, so Dispose reaches ResumeLayout only
			// when neither typed field is set.
			this.control = control;
			this.control.SuspendLayout();
		}
		public void Dispose()
		{
			if (this.listView != null)
			{
				this.listView.EndUpdate();
				return;
			}
			if (this.treeView != null)
			{
				this.treeView.EndUpdate();
				return;
			}
			this.control.ResumeLayout();
		}
	}
}

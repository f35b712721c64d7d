using System;
using System.Drawing;
using System.Windows.Forms;
using DorbeVex.Common;

namespace DorbeVex.Client.Library.UI.OldWizards
{
	/// <summary>
	/// The frame around the pages of an old wizard: the page panel, the Back/Next/Cancel buttons,
	/// the title and description. Each build's container (VALSAFENWizardContainer) lays them out;
	/// this class forwards the buttons to WizardForm through ClickBack, ClickNext and Finish.
	/// </summary>
	public abstract class BaseWizardContainer : UserControl
	{
		public event EventHandler ClickBack;
		public event EventHandler ClickNext;
		public event FinishWizardEventHandler Finish;
		public event ProcessCmdKeyEventHandler OnProcessCmdKey;

		public abstract Panel ContainerPanel { get; }

		public abstract Button CancelButton { get; }

		public abstract Button BackButton { get; }

		public abstract Button NextButton { get; }

		public virtual Color TitleTextColor { get; set; }

		public virtual Color LeftPanelTextColor { get; set; }

		public virtual string TitleText
		{
			set { }
		}

		public virtual string DescriptionText { get; set; }

		/// <summary>
		/// Text of the form that hosts the container.
		/// </summary>
		public virtual string TitleFormText
		{
			get { return ParentForm != null ? ParentForm.Text : null; }
			set
			{
				if (ParentForm != null) ParentForm.Text = value;
			}
		}

		public virtual void SetStep(BaseWizardStep wizardStep)
		{
			ContainerPanel.Controls.Clear();
			try
			{
				ContainerPanel.Controls.Add(wizardStep);
				wizardStep.Dock = DockStyle.Fill;
			}
			catch (ArgumentException exc)
			{
				SysLog.Error(exc, string.Format("GoToStep({0})", wizardStep));
			}
		}

		public virtual void EnableFinish(bool enable)
		{
			NextButton.Enabled = enable;
		}

		public virtual void SetFinishText(bool isFinish)
		{
		}

		public void SetNextFocus()
		{
			if (NextButton.Enabled && NextButton.Visible) NextButton.Focus();
			else ContainerPanel.Focus();
		}

		protected virtual void OnClickNext()
		{
			if (ClickNext != null) ClickNext(this, EventArgs.Empty);
		}

		protected virtual void OnClickBack()
		{
			if (ClickBack != null) ClickBack(this, EventArgs.Empty);
		}

		protected virtual void OnFinish(FinishResult result)
		{
			if (Finish != null) Finish(this, new FinishWizardEventArgs(result));
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (OnProcessCmdKey != null) OnProcessCmdKey(this, new ProcessCmdKeyEventArgs(msg, keyData));
			return base.ProcessCmdKey(ref msg, keyData);
		}

		public class ProcessCmdKeyEventArgs : EventArgs
		{
			public ProcessCmdKeyEventArgs(Message msg, Keys keyData)
			{
				Msg = msg;
				KeyData = keyData;
				Alt = ((long)msg.LParam & 0x20000000L) == 0x20000000L;
			}

			public Message Msg { get; private set; }

			public Keys KeyData { get; private set; }

			public bool Alt { get; private set; }
		}

		public delegate void ProcessCmdKeyEventHandler(object sender, ProcessCmdKeyEventArgs args);
	}
}

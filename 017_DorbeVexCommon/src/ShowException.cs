/*
 * Shows an exception in a topmost dialog: the message line joins the messages of the whole
 * inner-exception chain, and a collapsible details panel holds the exception type and a combined
 * stack trace. Clicking lbMore grows or shrinks the form by panelHeight. Resizing the panel
 * triggers pnExceptionTrace_Resize, which lays out the trace box and the copy label. The same
 * hover handlers underline both lbMore and lbCopy.
 */
using System;
using System.Drawing;
using System.Resources;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;

namespace DorbeVex.Common
{
	public class ShowException : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox pbIcon;
		private System.Windows.Forms.Label lbExceptionMessage;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Label lbMore;
		private System.Windows.Forms.Panel pnExceptionTrace;
		private System.Windows.Forms.TextBox txtExceptionTrace;
		private System.Windows.Forms.Label lbExceptionType;
		private System.ComponentModel.Container components = null;
		private Label lbCopy;


		public ShowException()
		{
			InitializeComponent();
			TopMost = true;
		}
		public ShowException(Exception e)
		{
			InitializeComponent();
			// The form height is set after the designer layout. The panel height that results from
			// it decides which branch the first lbMore click takes.
			this.Height = 154;
			lbExceptionMessage.Text = GetFullMessage(e);
			lbExceptionType.Text = e.GetType().ToString();
			txtExceptionTrace.Text = GetFullStackTrace(e);
			TopMost = true;
		}

		/// <summary>
		/// Each inner exception's block is inserted at position 0, so deeper exceptions come first
		/// and the outer trace comes last. For e with inner A, which has inner B, the result is B's
		/// block, then A's block, then e's trace.
		/// </summary>
		private string GetFullStackTrace(Exception e)
		{
			StringBuilder stackTrace = new StringBuilder(e.StackTrace);
			Exception current = e;
			while (current.InnerException != null)
			{
				current = current.InnerException;
				stackTrace.Insert(0, string.Format("Inner exception of type {2}:{1}{0}{1}End of inner exception {2}{1}",
					current.StackTrace,Environment.NewLine,
					current.GetType()));
			}
			return stackTrace.ToString();
		}

		/// <summary>
		/// Messages are appended from the outermost to the innermost exception, for example "Outer
		/// -&gt; Middle -&gt; Inner".
		/// </summary>
		private string GetFullMessage(Exception e)
		{
			StringBuilder message = new StringBuilder(e.Message);
			Exception current = e;
			while (current.InnerException != null)
			{
				current = current.InnerException;
				message.AppendFormat(" -> {0}",current.Message);
			}
			return message.ToString();
		}


		/// <summary>
		/// This handler is also wired to lbCopy, so the sender must be a Label. A new Font is
		/// created on each call.
		/// </summary>
		private void lbMore_MouseEnter(object sender, EventArgs e)
		{
			Label lbSender = (Label)sender;
			lbSender.Font = new Font(lbSender.Font,FontStyle.Underline);
		}

		private void lbMore_MouseLeave(object sender, EventArgs e)
		{
			Label lbSender = (Label)sender;
			lbSender.Font = new Font(lbSender.Font,FontStyle.Regular);
		}

		/// <summary>
		/// This handler reapplies the underline on every mouse move, not only on entry.
		/// </summary>
		private void lbMore_MouseMove(object sender, MouseEventArgs e)
		{
			Label lbSender = (Label)sender;
			lbSender.Font = new Font(lbSender.Font,FontStyle.Underline);
		}

		/// <summary>
		/// Number of pixels added to or removed from the form height when the details are toggled.
		/// </summary>
		int panelHeight = 300;

		private void lbMore_Click(object sender, EventArgs e)
		{
			// A panel height above zero counts as expanded, so this branch collapses the details.
			if ( pnExceptionTrace.Height > 0)
			{
				this.Height -= panelHeight;
				lbMore.Text = Resources.ShowDetails;
				this.Update();
			}
			else
			{
				this.Height += panelHeight;
				// This sizes the trace box right away after growing, rather than waiting only for
				// the Resize handler.
				txtExceptionTrace.Height = pnExceptionTrace.Height - 54;
				lbMore.Text = Resources.HideDetails;
				this.Update();
			}
		}

		private void lbCopy_Click(object sender, EventArgs e)
		{
			// Passing true keeps the text on the clipboard after the application exits.
			Clipboard.SetDataObject(txtExceptionTrace.Text, true);
		}

		private void pnExceptionTrace_Resize(object sender, EventArgs e)
		{
			// The layout is skipped while the panel is nearly collapsed, which keeps the heights
			// from going negative. At a panel height of 300, the text box becomes 248 and
			// lbCopy.Top becomes 278.
			if (pnExceptionTrace.Height > 10)
			{
				txtExceptionTrace.Height = pnExceptionTrace.Height - 52;	// 22 is the top of the  textbox + 30px margin
				lbCopy.Top = pnExceptionTrace.Height - 22;					// 22 is the height of the label
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ShowException));
			this.pbIcon = new System.Windows.Forms.PictureBox();
			this.lbExceptionMessage = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.lbMore = new System.Windows.Forms.Label();
			this.pnExceptionTrace = new System.Windows.Forms.Panel();
			this.lbCopy = new System.Windows.Forms.Label();
			this.lbExceptionType = new System.Windows.Forms.Label();
			this.txtExceptionTrace = new System.Windows.Forms.TextBox();
			this.pnExceptionTrace.SuspendLayout();
			this.SuspendLayout();
			//
			// pbIcon
			//
			this.pbIcon.AccessibleDescription = ((string)(resources.GetObject("pbIcon.AccessibleDescription")));
			this.pbIcon.AccessibleName = ((string)(resources.GetObject("pbIcon.AccessibleName")));
			this.pbIcon.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("pbIcon.Anchor")));
			this.pbIcon.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pbIcon.BackgroundImage")));
			this.pbIcon.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("pbIcon.Dock")));
			this.pbIcon.Enabled = ((bool)(resources.GetObject("pbIcon.Enabled")));
			this.pbIcon.Font = ((System.Drawing.Font)(resources.GetObject("pbIcon.Font")));
			this.pbIcon.Image = ((System.Drawing.Image)(resources.GetObject("pbIcon.Image")));
			this.pbIcon.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("pbIcon.ImeMode")));
			this.pbIcon.Location = ((System.Drawing.Point)(resources.GetObject("pbIcon.Location")));
			this.pbIcon.Name = "pbIcon";
			this.pbIcon.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("pbIcon.RightToLeft")));
			this.pbIcon.Size = ((System.Drawing.Size)(resources.GetObject("pbIcon.Size")));
			this.pbIcon.SizeMode = ((System.Windows.Forms.PictureBoxSizeMode)(resources.GetObject("pbIcon.SizeMode")));
			this.pbIcon.TabIndex = ((int)(resources.GetObject("pbIcon.TabIndex")));
			this.pbIcon.TabStop = false;
			this.pbIcon.Text = resources.GetString("pbIcon.Text");
			this.pbIcon.Visible = ((bool)(resources.GetObject("pbIcon.Visible")));
			//
			// lbExceptionMessage
			//
			this.lbExceptionMessage.AccessibleDescription = ((string)(resources.GetObject("lbExceptionMessage.AccessibleDescription")));
			this.lbExceptionMessage.AccessibleName = ((string)(resources.GetObject("lbExceptionMessage.AccessibleName")));
			this.lbExceptionMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lbExceptionMessage.Anchor")));
			this.lbExceptionMessage.AutoSize = ((bool)(resources.GetObject("lbExceptionMessage.AutoSize")));
			this.lbExceptionMessage.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lbExceptionMessage.Dock")));
			this.lbExceptionMessage.Enabled = ((bool)(resources.GetObject("lbExceptionMessage.Enabled")));
			this.lbExceptionMessage.Font = ((System.Drawing.Font)(resources.GetObject("lbExceptionMessage.Font")));
			this.lbExceptionMessage.Image = ((System.Drawing.Image)(resources.GetObject("lbExceptionMessage.Image")));
			this.lbExceptionMessage.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lbExceptionMessage.ImageAlign")));
			this.lbExceptionMessage.ImageIndex = ((int)(resources.GetObject("lbExceptionMessage.ImageIndex")));
			this.lbExceptionMessage.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lbExceptionMessage.ImeMode")));
			this.lbExceptionMessage.Location = ((System.Drawing.Point)(resources.GetObject("lbExceptionMessage.Location")));
			this.lbExceptionMessage.Name = "lbExceptionMessage";
			this.lbExceptionMessage.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lbExceptionMessage.RightToLeft")));
			this.lbExceptionMessage.Size = ((System.Drawing.Size)(resources.GetObject("lbExceptionMessage.Size")));
			this.lbExceptionMessage.TabIndex = ((int)(resources.GetObject("lbExceptionMessage.TabIndex")));
			this.lbExceptionMessage.Text = resources.GetString("lbExceptionMessage.Text");
			this.lbExceptionMessage.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lbExceptionMessage.TextAlign")));
			this.lbExceptionMessage.Visible = ((bool)(resources.GetObject("lbExceptionMessage.Visible")));
			//
			// btnOK
			//
			this.btnOK.AccessibleDescription = ((string)(resources.GetObject("btnOK.AccessibleDescription")));
			this.btnOK.AccessibleName = ((string)(resources.GetObject("btnOK.AccessibleName")));
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("btnOK.Anchor")));
			this.btnOK.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(213)), ((System.Byte)(223)), ((System.Byte)(248)));
			this.btnOK.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnOK.BackgroundImage")));
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("btnOK.Dock")));
			this.btnOK.Enabled = ((bool)(resources.GetObject("btnOK.Enabled")));
			this.btnOK.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("btnOK.FlatStyle")));
			this.btnOK.Font = ((System.Drawing.Font)(resources.GetObject("btnOK.Font")));
			this.btnOK.Image = ((System.Drawing.Image)(resources.GetObject("btnOK.Image")));
			this.btnOK.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("btnOK.ImageAlign")));
			this.btnOK.ImageIndex = ((int)(resources.GetObject("btnOK.ImageIndex")));
			this.btnOK.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("btnOK.ImeMode")));
			this.btnOK.Location = ((System.Drawing.Point)(resources.GetObject("btnOK.Location")));
			this.btnOK.Name = "btnOK";
			this.btnOK.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("btnOK.RightToLeft")));
			this.btnOK.Size = ((System.Drawing.Size)(resources.GetObject("btnOK.Size")));
			this.btnOK.TabIndex = ((int)(resources.GetObject("btnOK.TabIndex")));
			this.btnOK.Text = resources.GetString("btnOK.Text");
			this.btnOK.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("btnOK.TextAlign")));
			this.btnOK.Visible = ((bool)(resources.GetObject("btnOK.Visible")));
			//
			// lbMore
			//
			this.lbMore.AccessibleDescription = ((string)(resources.GetObject("lbMore.AccessibleDescription")));
			this.lbMore.AccessibleName = ((string)(resources.GetObject("lbMore.AccessibleName")));
			this.lbMore.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lbMore.Anchor")));
			this.lbMore.AutoSize = ((bool)(resources.GetObject("lbMore.AutoSize")));
			this.lbMore.Cursor = System.Windows.Forms.Cursors.Hand;
			this.lbMore.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lbMore.Dock")));
			this.lbMore.Enabled = ((bool)(resources.GetObject("lbMore.Enabled")));
			this.lbMore.Font = ((System.Drawing.Font)(resources.GetObject("lbMore.Font")));
			this.lbMore.Image = ((System.Drawing.Image)(resources.GetObject("lbMore.Image")));
			this.lbMore.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lbMore.ImageAlign")));
			this.lbMore.ImageIndex = ((int)(resources.GetObject("lbMore.ImageIndex")));
			this.lbMore.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lbMore.ImeMode")));
			this.lbMore.Location = ((System.Drawing.Point)(resources.GetObject("lbMore.Location")));
			this.lbMore.Name = "lbMore";
			this.lbMore.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lbMore.RightToLeft")));
			this.lbMore.Size = ((System.Drawing.Size)(resources.GetObject("lbMore.Size")));
			this.lbMore.TabIndex = ((int)(resources.GetObject("lbMore.TabIndex")));
			this.lbMore.Text = resources.GetString("lbMore.Text");
			this.lbMore.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lbMore.TextAlign")));
			this.lbMore.Visible = ((bool)(resources.GetObject("lbMore.Visible")));
			this.lbMore.Click += new System.EventHandler(this.lbMore_Click);
			this.lbMore.MouseEnter += new System.EventHandler(this.lbMore_MouseEnter);
			this.lbMore.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lbMore_MouseMove);
			this.lbMore.MouseLeave += new System.EventHandler(this.lbMore_MouseLeave);
			//
			// pnExceptionTrace
			//
			this.pnExceptionTrace.AccessibleDescription = ((string)(resources.GetObject("pnExceptionTrace.AccessibleDescription")));
			this.pnExceptionTrace.AccessibleName = ((string)(resources.GetObject("pnExceptionTrace.AccessibleName")));
			this.pnExceptionTrace.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("pnExceptionTrace.Anchor")));
			this.pnExceptionTrace.AutoScroll = ((bool)(resources.GetObject("pnExceptionTrace.AutoScroll")));
			this.pnExceptionTrace.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("pnExceptionTrace.AutoScrollMargin")));
			this.pnExceptionTrace.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("pnExceptionTrace.AutoScrollMinSize")));
			this.pnExceptionTrace.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pnExceptionTrace.BackgroundImage")));
			this.pnExceptionTrace.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnExceptionTrace.Controls.Add(this.lbCopy);
			this.pnExceptionTrace.Controls.Add(this.lbExceptionType);
			this.pnExceptionTrace.Controls.Add(this.txtExceptionTrace);
			this.pnExceptionTrace.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("pnExceptionTrace.Dock")));
			this.pnExceptionTrace.Enabled = ((bool)(resources.GetObject("pnExceptionTrace.Enabled")));
			this.pnExceptionTrace.Font = ((System.Drawing.Font)(resources.GetObject("pnExceptionTrace.Font")));
			this.pnExceptionTrace.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("pnExceptionTrace.ImeMode")));
			this.pnExceptionTrace.Location = ((System.Drawing.Point)(resources.GetObject("pnExceptionTrace.Location")));
			this.pnExceptionTrace.Name = "pnExceptionTrace";
			this.pnExceptionTrace.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("pnExceptionTrace.RightToLeft")));
			this.pnExceptionTrace.Size = ((System.Drawing.Size)(resources.GetObject("pnExceptionTrace.Size")));
			this.pnExceptionTrace.TabIndex = ((int)(resources.GetObject("pnExceptionTrace.TabIndex")));
			this.pnExceptionTrace.Text = resources.GetString("pnExceptionTrace.Text");
			this.pnExceptionTrace.Visible = ((bool)(resources.GetObject("pnExceptionTrace.Visible")));
			this.pnExceptionTrace.Resize += new System.EventHandler(this.pnExceptionTrace_Resize);
			//
			// lbCopy
			//
			this.lbCopy.AccessibleDescription = ((string)(resources.GetObject("lbCopy.AccessibleDescription")));
			this.lbCopy.AccessibleName = ((string)(resources.GetObject("lbCopy.AccessibleName")));
			this.lbCopy.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lbCopy.Anchor")));
			this.lbCopy.AutoSize = ((bool)(resources.GetObject("lbCopy.AutoSize")));
			this.lbCopy.Cursor = System.Windows.Forms.Cursors.Hand;
			this.lbCopy.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lbCopy.Dock")));
			this.lbCopy.Enabled = ((bool)(resources.GetObject("lbCopy.Enabled")));
			this.lbCopy.Font = ((System.Drawing.Font)(resources.GetObject("lbCopy.Font")));
			this.lbCopy.Image = ((System.Drawing.Image)(resources.GetObject("lbCopy.Image")));
			this.lbCopy.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lbCopy.ImageAlign")));
			this.lbCopy.ImageIndex = ((int)(resources.GetObject("lbCopy.ImageIndex")));
			this.lbCopy.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lbCopy.ImeMode")));
			this.lbCopy.Location = ((System.Drawing.Point)(resources.GetObject("lbCopy.Location")));
			this.lbCopy.Name = "lbCopy";
			this.lbCopy.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lbCopy.RightToLeft")));
			this.lbCopy.Size = ((System.Drawing.Size)(resources.GetObject("lbCopy.Size")));
			this.lbCopy.TabIndex = ((int)(resources.GetObject("lbCopy.TabIndex")));
			this.lbCopy.Text = resources.GetString("lbCopy.Text");
			this.lbCopy.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lbCopy.TextAlign")));
			this.lbCopy.Visible = ((bool)(resources.GetObject("lbCopy.Visible")));
			this.lbCopy.Click += new System.EventHandler(this.lbCopy_Click);
			this.lbCopy.MouseEnter += new System.EventHandler(this.lbMore_MouseEnter);
			this.lbCopy.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lbMore_MouseMove);
			this.lbCopy.MouseLeave += new System.EventHandler(this.lbMore_MouseLeave);
			//
			// lbExceptionType
			//
			this.lbExceptionType.AccessibleDescription = ((string)(resources.GetObject("lbExceptionType.AccessibleDescription")));
			this.lbExceptionType.AccessibleName = ((string)(resources.GetObject("lbExceptionType.AccessibleName")));
			this.lbExceptionType.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lbExceptionType.Anchor")));
			this.lbExceptionType.AutoSize = ((bool)(resources.GetObject("lbExceptionType.AutoSize")));
			this.lbExceptionType.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lbExceptionType.Dock")));
			this.lbExceptionType.Enabled = ((bool)(resources.GetObject("lbExceptionType.Enabled")));
			this.lbExceptionType.Font = ((System.Drawing.Font)(resources.GetObject("lbExceptionType.Font")));
			this.lbExceptionType.Image = ((System.Drawing.Image)(resources.GetObject("lbExceptionType.Image")));
			this.lbExceptionType.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lbExceptionType.ImageAlign")));
			this.lbExceptionType.ImageIndex = ((int)(resources.GetObject("lbExceptionType.ImageIndex")));
			this.lbExceptionType.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lbExceptionType.ImeMode")));
			this.lbExceptionType.Location = ((System.Drawing.Point)(resources.GetObject("lbExceptionType.Location")));
			this.lbExceptionType.Name = "lbExceptionType";
			this.lbExceptionType.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lbExceptionType.RightToLeft")));
			this.lbExceptionType.Size = ((System.Drawing.Size)(resources.GetObject("lbExceptionType.Size")));
			this.lbExceptionType.TabIndex = ((int)(resources.GetObject("lbExceptionType.TabIndex")));
			this.lbExceptionType.Text = resources.GetString("lbExceptionType.Text");
			this.lbExceptionType.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lbExceptionType.TextAlign")));
			this.lbExceptionType.Visible = ((bool)(resources.GetObject("lbExceptionType.Visible")));
			//
			// txtExceptionTrace
			//
			this.txtExceptionTrace.AccessibleDescription = ((string)(resources.GetObject("txtExceptionTrace.AccessibleDescription")));
			this.txtExceptionTrace.AccessibleName = ((string)(resources.GetObject("txtExceptionTrace.AccessibleName")));
			this.txtExceptionTrace.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("txtExceptionTrace.Anchor")));
			this.txtExceptionTrace.AutoSize = ((bool)(resources.GetObject("txtExceptionTrace.AutoSize")));
			this.txtExceptionTrace.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(213)), ((System.Byte)(223)), ((System.Byte)(248)));
			this.txtExceptionTrace.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("txtExceptionTrace.BackgroundImage")));
			this.txtExceptionTrace.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("txtExceptionTrace.Dock")));
			this.txtExceptionTrace.Enabled = ((bool)(resources.GetObject("txtExceptionTrace.Enabled")));
			this.txtExceptionTrace.Font = ((System.Drawing.Font)(resources.GetObject("txtExceptionTrace.Font")));
			this.txtExceptionTrace.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("txtExceptionTrace.ImeMode")));
			this.txtExceptionTrace.Location = ((System.Drawing.Point)(resources.GetObject("txtExceptionTrace.Location")));
			this.txtExceptionTrace.MaxLength = ((int)(resources.GetObject("txtExceptionTrace.MaxLength")));
			this.txtExceptionTrace.Multiline = ((bool)(resources.GetObject("txtExceptionTrace.Multiline")));
			this.txtExceptionTrace.Name = "txtExceptionTrace";
			this.txtExceptionTrace.PasswordChar = ((char)(resources.GetObject("txtExceptionTrace.PasswordChar")));
			this.txtExceptionTrace.ReadOnly = true;
			this.txtExceptionTrace.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("txtExceptionTrace.RightToLeft")));
			this.txtExceptionTrace.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("txtExceptionTrace.ScrollBars")));
			this.txtExceptionTrace.Size = ((System.Drawing.Size)(resources.GetObject("txtExceptionTrace.Size")));
			this.txtExceptionTrace.TabIndex = ((int)(resources.GetObject("txtExceptionTrace.TabIndex")));
			this.txtExceptionTrace.Text = resources.GetString("txtExceptionTrace.Text");
			this.txtExceptionTrace.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("txtExceptionTrace.TextAlign")));
			this.txtExceptionTrace.Visible = ((bool)(resources.GetObject("txtExceptionTrace.Visible")));
			this.txtExceptionTrace.WordWrap = ((bool)(resources.GetObject("txtExceptionTrace.WordWrap")));
			//
			// ShowException
			//
			this.AccessibleDescription = ((string)(resources.GetObject("$this.AccessibleDescription")));
			this.AccessibleName = ((string)(resources.GetObject("$this.AccessibleName")));
			this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(213)), ((System.Byte)(223)), ((System.Byte)(248)));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.Controls.Add(this.pnExceptionTrace);
			this.Controls.Add(this.lbMore);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.lbExceptionMessage);
			this.Controls.Add(this.pbIcon);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
			this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
			this.Name = "ShowException";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
			this.Text = resources.GetString("$this.Text");
			this.TopMost = true;
			this.pnExceptionTrace.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VALSAFEN.SharedEverywhere;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.Enumerators;
using DorbeVex.Client.Library.Core.User;
using DorbeVex.Client.Library.Core.Recovery;
using DorbeVex.Client.Library.Providers.Base;
using DorbeVex.Client.Library.Providers.OnlineBackup;
using DorbeVex.Common;
using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library.UI.Controls;

namespace DorbeVex.Client.Library.UI.OldWizards.Online.Recovery
{
	partial class OnlineRecoveryStep3
	{
		private IContainer components = null;

		protected RecoverPathControl RecoveryPathControl;
		private Label lblSize;
		private DbListView lsvRecovering;
		private ColumnHeader columnHeader1;
		private ColumnHeader columnHeader2;

		private void InitializeComponent()
		{
			this.RecoveryPathControl = new RecoverPathControl();
			this.lblSize = new Label();
			this.lsvRecovering = new DbListView();
			this.columnHeader1 = new ColumnHeader();
			this.columnHeader2 = new ColumnHeader();
			base.SuspendLayout();
			this.RecoveryPathControl.BackColor = Color.Transparent;
			this.RecoveryPathControl.Dock = DockStyle.Bottom;
			this.RecoveryPathControl.Location = new Point(0, 0xa5);
			this.RecoveryPathControl.Name = "RecovererPathControl";
			this.RecoveryPathControl.OriginalPathInclude = true;
			this.RecoveryPathControl.RecoveryPath = "";
			this.RecoveryPathControl.Size = new Size(0x1cb, 0x9f);
			this.RecoveryPathControl.TabIndex = 0;
			this.lblSize.AutoSize = true;
			this.lblSize.Dock = DockStyle.Bottom;
			this.lblSize.Font = new Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0xcc);
			this.lblSize.Location = new Point(0, 140);
			this.lblSize.Name = "lblSize";
			this.lblSize.Padding = new Padding(0x19, 10, 5, 2);
			this.lblSize.Size = new Size(70, 0x19);
			this.lblSize.TabIndex = 1;
			this.lblSize.Text = "Total Size: ";
			this.lsvRecovering.Columns.AddRange(new ColumnHeader[] { this.columnHeader1, this.columnHeader2 });
			this.lsvRecovering.Dock = DockStyle.Fill;
			this.lsvRecovering.FullRowSelect = true;
			this.lsvRecovering.Location = new Point(0, 0);
			this.lsvRecovering.Name = "lsvRecovering";
			this.lsvRecovering.Size = new Size(0x1cb, 140);
			this.lsvRecovering.TabIndex = 2;
			this.lsvRecovering.UseCompatibleStateImageBehavior = false;
			this.lsvRecovering.View = View.Details;
			this.columnHeader1.Text = "Name";
			this.columnHeader1.Width = 370;
			this.columnHeader2.Text = "Size";
			this.columnHeader2.Width = 0x49;
			base.Controls.Add(this.lsvRecovering);
			base.Controls.Add(this.lblSize);
			base.Controls.Add(this.RecoveryPathControl);
			base.Name = "OnlineRecoveryStep3";
			base.Size = new Size(0x1cb, 0x144);
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		protected override void Dispose(Boolean disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}

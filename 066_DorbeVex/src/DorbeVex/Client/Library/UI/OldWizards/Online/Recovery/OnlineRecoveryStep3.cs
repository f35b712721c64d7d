/*
 * Shows the data units checked under a recovery root in a virtual list with their total size, and
 * hosts a RecoverPathControl that picks the destination. The wizard calls LoadValues with the root
 * unit, which fills m_aSelected and m_nSelectedSize and then refreshes the list on the UI thread.
 * FinishWizard validates the destination through TrySave and reads every option from the path
 * control. It then builds a RecoveryContext on a worker task and hands it to RecoveryStarter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.AccountManagement.User;
using static VALSAFEN.Client.Core.Global;
using VALSAFEN.Client.Core.Engines.Backup.Enumerators;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Recovery;
using VALSAFEN.Client.Core.Settings;
using DorbeVex.Client.Library.Core.Recovery;
using DorbeVex.Client.Library.Properties;
using DorbeVex.Client.Library.UI.Controls;
using DorbeVex.Client.Library.UI.Tools;
using VALSAFEN.SharedEverywhere;

namespace DorbeVex.Client.Library.UI.OldWizards.Online.Recovery
{
	public class OnlineRecoveryStep3 : BaseWizardStep, IFinishStep, ISOSWizardStep
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Backs CanFinish. It is cleared when validation fails in FinishWizard and set back to
		/// true once a finish attempt has run.
		/// </summary>
		bool m_bAllowNext;
		/// <summary>
		/// Starts as an empty array so Length is always readable. The virtual list size must always
		/// match this array's length.
		/// </summary>
		DataUnit[] m_aSelected = new DataUnit[0];
		long m_nSelectedSize;
		/// <summary>
		/// True only while FinishWizard is running, so a second call made during its await returns
		/// Skip.
		/// </summary>
		bool m_bFinishCompleted;
		DataUnit m_oRootUnit;
		protected RecoverPathControl RecoveryPathControl;
		private System.Windows.Forms.Label label1;
		private DorbeVex.Client.Library.UI.Controls.DbListView m_pFilesLv;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Label m_pSizeLb;

		public OnlineRecoveryStep3(Account account)
		{
			Guard.AgainstNull(account, "account");

			InitializeComponent();
			RecoveryPathControl.UserAccount = account;

			m_pFilesLv.SetVirtualListSize(0);
			m_pFilesLv.VirtualMode = true;
			// Rows are built on demand from m_aSelected by index, so the size set in UpdateControl
			// must equal m_aSelected.Length. The leading separator is trimmed, so \docs\a.txt
			// shows as docs\a.txt on Windows.
			m_pFilesLv.RetrieveVirtualItem += (s, e) =>
				{
					DataUnit pUnit = m_aSelected[e.ItemIndex];
					ListViewItem pItem = new ListViewItem(pUnit.PathWeak().TrimStart(System.IO.Path.DirectorySeparatorChar));
					pItem.SubItems.Add(pUnit.Size.ToSizeString());
					e.Item = pItem;
				};
		}

		public override bool AllowNext()
		{
			// RecoveryPath reads the new-location box when that radio is selected and the default
			// box otherwise, so this check only catches an empty chosen text. Folder existence is
			// checked later by TrySave.
			if (this.RecoveryPathControl.RecoveryPath.Length == 0)
			{
				ElriVia.Show(this, Resources.MB_OnlineRecovery_PleaseSelectLocation,
					RebrandingHolder.ApplicationCaptionBranded, ElriViaButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			return true;
		}

		public override bool LoadValues(object value)
		{
			// Any value other than a DataUnit returns false and leaves m_aSelected and the size
			// from the previous load in place.
			m_oRootUnit = value as DataUnit;
			if (m_oRootUnit == null) return false;

			// The enumerator walks the unit tree and gathers the checked units, whose sizes are
			// then summed; units of 10, 20 and 5 bytes give 35.
			CheckedEnumerator pEnumerator = new CheckedEnumerator();
			m_oRootUnit.Enumerate(pEnumerator);
			m_nSelectedSize = 0;
			m_aSelected = pEnumerator.CheckedUnits;
			foreach (DataUnit pUnit in pEnumerator.CheckedUnits)
			{
				m_nSelectedSize += pUnit.Size;
			}

			// LoadValues may be called off the UI thread, so the control update is marshalled with
			// Invoke.
			if (this.InvokeRequired)
				this.Invoke(new Action(UpdateControl));
			else
				UpdateControl();

			return true;
		}

		private void UpdateControl()
		{
			m_pSizeLb.Text = m_nSelectedSize.ToSizeString();
			m_pFilesLv.SetVirtualListSize(m_aSelected.Length);
			m_pFilesLv.Refresh();
		}

		public async Task<FinishResult> FinishWizard()
		{
			// Fails, and turns CanFinish off, when a finish is already running or TrySave rejects
			// the destination.
			m_bAllowNext = !m_bFinishCompleted && this.RecoveryPathControl.TrySave();
			if (!m_bAllowNext)
				return FinishResult.Skip;

			m_bAllowNext = false;
			m_bFinishCompleted = true;

			try
			{
				// Control values are copied here on the calling thread so the worker task below
				// touches no WinForms control.
				DataUnit[] aSelected = m_aSelected;
				Account pAccount = this.RecoveryPathControl.UserAccount;
				string sRecoveryPath = this.RecoveryPathControl.RecoveryPath;
				long nSelectedSize = m_nSelectedSize;
				bool bOriginalPathInclude = this.RecoveryPathControl.OriginalPathInclude;
				bool bRecoverAllVersion = this.RecoveryPathControl.RecoverAllVersion;
				bool bSaveToOriginalLocation = this.RecoveryPathControl.SaveToOriginalLocation;

				RecoveryContext pRecoveryContext = await Task.Factory.StartNew(() =>
				{
					return new RecoveryContext(
						aSelected,
						pAccount,
						sRecoveryPath,
						nSelectedSize,
						bOriginalPathInclude,
						true,
						bRecoverAllVersion,
						bSaveToOriginalLocation
					);
				});

				RecoveryStarter.StartRecoverFiles(pRecoveryContext);

				return FinishResult.GoToHomePage;
			}
			finally
			{
				// Runs on success and on exception alike, so the step can be finished again
				// afterwards.
				m_bAllowNext = true;
				m_bFinishCompleted = false;
			}
		}

		#region Properties

		public bool CanFinish
		{
			get { return m_bAllowNext; }
		}

		public string Title
		{
			get { return Resources.OnlineRecoveryStep3_Title; }
		}

		public string Details
		{
			get { return Resources.OnlineRecoveryStep3_Detaits; }
		}

		#endregion

		#region Designer

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OnlineRecoveryStep3));
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.m_pSizeLb = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.m_pFilesLv = new DorbeVex.Client.Library.UI.Controls.DbListView();
			this.columnHeader1 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.columnHeader2 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.RecoveryPathControl = new DorbeVex.Client.Library.UI.OldWizards.Online.Recovery.RecoverPathControl();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.m_pSizeLb, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.label1, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.m_pFilesLv, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.RecoveryPathControl, 0, 2);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// m_pSizeLb
			// 
			resources.ApplyResources(this.m_pSizeLb, "m_pSizeLb");
			this.m_pSizeLb.Name = "m_pSizeLb";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// m_pFilesLv
			// 
			this.m_pFilesLv.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
			this.tableLayoutPanel1.SetColumnSpan(this.m_pFilesLv, 2);
			resources.ApplyResources(this.m_pFilesLv, "m_pFilesLv");
			this.m_pFilesLv.FullRowSelect = true;
			this.m_pFilesLv.Name = "m_pFilesLv";
			this.m_pFilesLv.UseCompatibleStateImageBehavior = false;
			this.m_pFilesLv.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Name = "columnHeader1";
			// 
			// columnHeader2
			// 
			this.columnHeader2.Name = "columnHeader2";
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			resources.ApplyResources(this.columnHeader2, "columnHeader2");
			// 
			// RecoveryPathControl
			// 
			resources.ApplyResources(this.RecoveryPathControl, "RecoveryPathControl");
			this.RecoveryPathControl.BackColor = System.Drawing.Color.Transparent;
			this.tableLayoutPanel1.SetColumnSpan(this.RecoveryPathControl, 2);
			this.RecoveryPathControl.Name = "RecoveryPathControl";
			this.RecoveryPathControl.OriginalPathInclude = true;
			// 
			// OnlineRecoveryStep3
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "OnlineRecoveryStep3";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

	}
}

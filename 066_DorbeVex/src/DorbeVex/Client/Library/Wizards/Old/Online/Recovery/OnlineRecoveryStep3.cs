/*
 * Final step of the online recovery wizard. LoadValues takes a DataUnit tree, collects its checked
 * units and their summed size, and shows them in a virtual list with a total label. The embedded
 * RecoverPathControl supplies the target folder, and AllowNext blocks an empty path. FinishWizard
 * saves the path choice, then passes the units, account, path, total size and include-path flag to
 * RecoveryStarter. CanFinish reports whether that last save succeeded.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using VALSAFEN.SharedEverywhere;
using DorbeVex.Common;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.Enumerators;
using DorbeVex.Client.Library.Core.User;
using DorbeVex.Client.Library.Core.Recovery;
using DorbeVex.Client.Library.Providers.Base;
using DorbeVex.Client.Library.Providers.OnlineBackup;


using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library.UI.Controls;

namespace DorbeVex.Client.Library.UI.OldWizards.Online.Recovery
{
	public partial class OnlineRecoveryStep3 : BaseWizardStep , IFinishStep
	{
		/// <summary>
		/// Set only by FinishWizard and read through CanFinish.
		/// </summary>
		private Boolean savedSuccessfully = false;
		/// <summary>
		/// Starts empty, so the virtual list, whose size is 0, never indexes past it before
		/// LoadValues runs.
		/// </summary>
		private DataUnit[] selectedUnits = new DataUnit[ 0 ];
		private Int64 totalSize = 0;
		DataUnit workSet = null;
		
		public OnlineRecoveryStep3( Account account )
		{
			Guard.AgainstNull( account , "account" );

			InitializeComponent();

			RecoveryPathControl.UserAccount = account;

			// In virtual mode rows are built on demand from selectedUnits, so VirtualListSize must
			// always equal its length.
			lsvRecovering.VirtualMode = true;
			lsvRecovering.VirtualListSize = 0;
			this.lsvRecovering.RetrieveVirtualItem += new RetrieveVirtualItemEventHandler( delegate ( Object sender , RetrieveVirtualItemEventArgs e )
			{
				DataUnit unit = this.selectedUnits[ e.ItemIndex ];

				String pathWeak = unit.PathWeak();
				// Leading separators are trimmed, so a path of \docs\a.txt is listed as
				// docs\a.txt.
				ListViewItem weakRecoveringItem = new ListViewItem( pathWeak.TrimStart( Path.DirectorySeparatorChar ) );
				weakRecoveringItem.SubItems.Add( unit.Size.ToSizeString() );
				e.Item = weakRecoveringItem;
			} );
		}

		public override Boolean AllowNext()
		{
			if( RecoveryPathControl.RecoveryPath.Length == 0 )
			{
				ElriVia.Show( this , Resources.MB_OnlineRecovery_PleaseSelectLocation , ApplicationSettings.ApplicationCaptionBranded , MessageBoxButtons.OK , MessageBoxIcon.Warning );
				return false;
			}
			
			return true;
		}

		public override Boolean LoadValues( Object value )
		{
			// A value that is not a DataUnit returns false and leaves the previous units and total
			// unchanged.
			workSet = value as DataUnit;

			if( workSet == null )
			{
				return false;
			}

			CheckedEnumerator checkedEnumerator = new CheckedEnumerator();
			workSet.Enumerate( checkedEnumerator );

			// Reset before summing so that reloading the step does not add to the old total.
			this.totalSize = 0;
			this.selectedUnits = checkedEnumerator.CheckedUnits;

			foreach( DataUnit unit in checkedEnumerator.CheckedUnits )
			{
				totalSize += unit.Size;
			}

			// The label and list must be updated on the UI thread, so a call from another thread
			// is marshalled through Invoke.
			if (this.InvokeRequired)
				this.Invoke(new Action(LoadValues_vThread));
			else
				LoadValues_vThread();

			return true;
		}

		private void LoadValues_vThread()
		{
			lblSize.Text = String.Format( Resources.OnlineRecoveryStep3_TotalSize , totalSize.ToSizeString() );

			lsvRecovering.VirtualListSize = this.selectedUnits.Length;
			lsvRecovering.Refresh();
		}

		public FinishResult FinishWizard()
		{
			// A failed save, where the custom folder is invalid, leaves CanFinish false and
			// returns Skip without starting recovery.
			savedSuccessfully = RecoveryPathControl.TrySave();

			if( savedSuccessfully )
			{
				RecoveryContext context = new RecoveryContext( this.selectedUnits , RecoveryPathControl.UserAccount , RecoveryPathControl.RecoveryPath , this.totalSize , RecoveryPathControl.OriginalPathInclude );
				RecoveryStarter.StartRecoverFiles( context );

				return FinishResult.GoToHomePage;
			}

			return FinishResult.Skip;
		}

		public Boolean CanFinish
		{
			get
			{
				return savedSuccessfully;
			}
		}

		public String Title
		{
			get
			{
				return Resources.OnlineRecoveryStep3_Title;
			}
		}

		public String Details
		{
			get
			{
				return Resources.OnlineRecoveryStep3_Detaits;
			}
		}
	}
}

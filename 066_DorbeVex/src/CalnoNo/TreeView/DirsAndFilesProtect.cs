/*
 * A folder tree is paired with a checkbox file list so the user can mark files for protection and,
 * optionally, live protection. Selecting a tree node fills the list through the tree's data
 * provider. Checking an item adds or removes that file in the tree's protect manager, and the
 * manager's ChangeState event brings every checkbox back in line with it. When live protection is
 * enabled, the live manager colours items green and stops a live-protected file from being
 * unchecked. A version provider, when set, lets the user pick a version per item from a drop-down
 * over the version column, after which that row's subitems are rebuilt. Drag-dropped paths and
 * context menu actions also feed the protect managers, and deletion is only forwarded through the
 * Command event.
 */
using System;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VALSAFEN.Client.Core.Engines;
using ChangeStateEventHandler = VALSAFEN.Client.Core.Engines.Backup.ProtectManagerBase.ChangeStateEventHandler;
using CalnoNo.TreeView.EditingListView;
using CalnoNo.TreeView.FSProviders;

using DorbeVex.Common;
using DorbeVex.Client.Library.UI.Controls;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library.UI.Tools;
using DorbeVex.Client.Library.Backup;
using NodeType = VALSAFEN.Client.Core.Engines.Backup.NodeType;


namespace CalnoNo.TreeView
{
	public class DirsAndFilesProtect : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Gates live-protect colouring and the live menu items. Setting it does not recolour items
		/// already listed; colours change only when SetDataToItem runs or the live manager raises
		/// ChangeState.
		/// </summary>
		private bool enableLiveProtect = false;

		public event CommandEventHandler Command;
		public event EventHandler ListViewSelectedIndexChanged;
		public event TreeViewEventHandler TreeAfterSelect;

		/// <summary>
		/// Kept as a delegate instance because protectManager_CheckChange hands itself to
		/// Control.Invoke when raised off the UI thread.
		/// </summary>
		private readonly DorbeVex.Common.Extensions.Action<object, ChangeStateEventArgs> protectManagerChangeStateAction;

		private IVersionProvider versionProvider = null;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel pnlFolders;
		private System.Windows.Forms.Panel pnlFiles;
		private System.Windows.Forms.ContextMenu mncListView;
		private System.Windows.Forms.MenuItem mniView;
		private System.Windows.Forms.MenuItem mniLarge;
		private System.Windows.Forms.MenuItem mniDetails;
		private System.Windows.Forms.MenuItem mniSmal;
		private System.Windows.Forms.MenuItem mniList;
		private System.Windows.Forms.MenuItem mniSelect;
		private System.Windows.Forms.MenuItem mniDeselect;
		private ExplorerTreeView trvFolders;
		private DorbeVex.Client.Library.UI.Controls.EditingListView ltvFiles;
		private System.Windows.Forms.MenuItem mniEnableLiveProtect;
		private System.Windows.Forms.MenuItem mniDisableLiveProtect;
		private SilentComboBox ddlVersion;
		private System.Windows.Forms.Splitter fcSplitter;
		private System.Windows.Forms.MenuItem mniDelete;
		/// <summary>
		/// The row whose version cell is being edited. It is set in ltvFiles_SubItemClicked, read
		/// by ddlVersion_SelectedIndexChanged and cleared in ltvFiles_SubItemEndEditing.
		/// </summary>
		private System.Windows.Forms.ListViewItem editingItem;

		public DirsAndFilesProtect()
		{
			InitializeComponent();

			trvFolders.ThrowMessageBox += new EventHandler(trvFolders_ThrowMessageBox);
			// These subscriptions come after InitializeComponent because trvFolders and its
			// managers only exist once it has run.
			trvFolders.protectManager.ChangeState += new ChangeStateEventHandler(protectManager_CheckChange);
			trvFolders._liveProtectManager.ChangeState += new ChangeStateEventHandler(_liveProtectManager_ChangeState);

			protectManagerChangeStateAction = protectManager_CheckChange;
		}

		

		/// <summary>
		/// DataProvider must already be set, since LoadColumns reads column names and widths from
		/// it. The list is emptied of items and columns before the tree loads its roots.
		/// </summary>
		public void LoadStartNodes()
		{
			ltvFiles.Clear();
			LoadColumns();

			ltvFiles.LargeImageList = ImagesProvider.Instance.ImagesLarge;
			ltvFiles.SmallImageList = ImagesProvider.Instance.ImagesSmall;

			trvFolders.LoadStartNodes();
		}

		private void OnCommand(CommandEventArgs args)
		{
			if(Command != null)
			{
				Command(this, args);
			}
		}

		private void OnSelectedIndexChanged(EventArgs e)
		{
			if(ListViewSelectedIndexChanged != null)
			{
				ListViewSelectedIndexChanged(this, e);
			}
		}

		private void OnTreeAfterSelect(TreeViewEventArgs e)
		{
			if(TreeAfterSelect != null)
			{
				TreeAfterSelect(this, e);
			}
		}

		//allow file protecting
		private void ltvFiles_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			// An item's Tag holds the file's key object, and its string form is what both protect
			// managers are queried with.
			string sFile = ltvFiles.Items[e.Index].Tag.ToString();
			if(e.NewValue == CheckState.Checked)
				trvFolders.protectManager.AddProtectFile(sFile);
			else
			{
				// Checking always adds the file. Unchecking a live-protected file is refused: the
				// message is shown and NewValue is forced back to Checked, so the checkbox stays
				// on and the protect manager is left alone.
				if(!trvFolders._liveProtectManager.IsFileProtected(sFile))
					trvFolders.protectManager.RemoveProtectFile(sFile);
				else
				{
					OnThrowMessageBox();
					e.NewValue = CheckState.Checked;
				}
			}
		}

		//check all items in listview
		private void CheckAll(bool check)
		{
			// Each assignment raises ItemCheck for items whose state changes, so
			// ltvFiles_ItemCheck updates the protect manager per item. On deselect, live-protected
			// files stay checked.
			foreach(ListViewItem item in ltvFiles.Items)
			{
				item.Checked = check;
			}
		}

        /// <summary>
        /// Expects an item holding only its default subitem. SubItems[0] becomes the text and the
        /// rest are appended; for data ["a.txt", "12 KB", "v2"], the text is "a.txt" with two more
        /// subitems, one per column.
        /// </summary>
        private void SetDataToItem(ListViewItem listItem, ListViewItemData subItems)
        {
            listItem.Text = subItems.SubItems[0];
            for (int j = 1; j < subItems.SubItems.Length; j++)
            {
                listItem.SubItems.Add(subItems.SubItems[j]);
            }

            listItem.ImageIndex = ImagesProvider.Instance.GetImageIndex(NodeType.File, listItem.Text);
            string objTag = subItems.Tag.ToString();
            listItem.Checked = trvFolders.protectManager.IsFileProtected(objTag);

            // Without live protection the item's ForeColor is left untouched.
            if(enableLiveProtect)
            {
                bool liveProtect = trvFolders._liveProtectManager.IsFileProtected(objTag);
                SetLiveProtectState(listItem, liveProtect);
            }

            listItem.Tag = subItems.Tag;
        }

		private ListViewItem[] GetFiles(string folder, TreeNode node)
		{
            ArrayList objLTV;
            // On a network drive failure the message is shown, the node's children are cleared and
            // an empty list is used, so the file list ends up empty.
            try
            {
            	//get folder files
                objLTV = DataProvider.GetTerminalNodesFor(folder);
            }
            catch (NetworkDriveException ex)
            {
                ElriVia.Show(null, ex.Message, MessageBoxButtons.OK, MessageBoxIcon.Information);
                node.Nodes.Clear();
                objLTV = new ArrayList(); ;
            }
			
			//convert files (Object) into ListViewItems 
			ListViewItem[] itemsLtv = new System.Windows.Forms.ListViewItem[objLTV.Count];
			
			//cycle for create items with subItems
			for(int i = 0; i < objLTV.Count; i++) 
			{
				// A failure on any single item aborts the whole folder. The error is logged with
				// the folder path and an empty array is returned, dropping items already built.
				try
				{
					object tag = objLTV[i];
					ListViewItemData data = DataProvider.GetSubItemsForItem(tag);

					itemsLtv[i] = new System.Windows.Forms.ListViewItem();

					SetDataToItem(itemsLtv[i], data);
				}
				catch(System.Exception e) 
				{
					SysLog.Error(e, folder);

                    return new ListViewItem[0];
				}
			}
			return itemsLtv;
		}

		//when node after select
		private void trvFolders_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;

			//clear all items
			ltvFiles.Items.Clear();
			// The list is cleared first, then repainting is suspended until EndUpdate near the end
			// of this handler.
			ltvFiles.BeginUpdate();

			TreeNode foldNode = e.Node;
			var sPath = foldNode.Tag.ToString();

            // If the converted path is empty, loading is skipped and the list stays empty, but
            // TreeAfterSelect is still raised.
            sPath = RecursiveFSTreeView.ConvertSpecial(sPath);

            if (!string.IsNullOrEmpty(sPath))
            {
                string errorMsg;
                if (trvFolders.TreeDataProvider.IsValid(sPath, out errorMsg))
                {
                    // The resync handler is detached while the list is refilled and reattached
                    // afterwards, so a ChangeState raised in between does not walk a half-filled
                    // list.
                    trvFolders.protectManager.ChangeState -= new ChangeStateEventHandler(protectManager_CheckChange);
                    ltvFiles.Items.AddRange(GetFiles(sPath, foldNode));
                    // A leaf node whose path the provider says has container children gets a
                    // placeholder child tagged "+" and is collapsed, so it shows as expandable.
                    if (foldNode.Nodes.Count == 0 && (trvFolders.TreeDataProvider.HasContainerNodesFor(sPath)))
                    {
                        foldNode.Nodes.Add(new TreeNode { Tag = "+" });
                        foldNode.Collapse();
                    }
                    trvFolders.protectManager.ChangeState += new ChangeStateEventHandler(protectManager_CheckChange);
                }
                else
                {
                    // For an invalid path the drive root is checked too. An invalid root clears
                    // the whole drive node and shows the root's message; otherwise only this
                    // folder node is removed, with its own message.
                    var root = Path.GetPathRoot(sPath);
                    string rootErrorMsg;
                    if (!trvFolders.TreeDataProvider.IsValid(root, out rootErrorMsg))
                    {
                        ElriVia.Show(this, (rootErrorMsg), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        // The drive node is looked up by the root string used as its key.
                        TreeNode drivenode = trvFolders.Nodes[root];
                        trvFolders.ClearNode(drivenode);
                    }
                    else
                    {
                        ElriVia.Show(this, (errorMsg), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        trvFolders.RemoveNode(foldNode);
                    }

                }
            }
			ltvFiles.EndUpdate();

			this.Cursor = Cursors.Default;

			OnTreeAfterSelect(e);
		}

		private void ltvFiles_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			OnSelectedIndexChanged(e);
		}


        /// <summary>
        /// May be raised off the UI thread, in which case Invoke reruns it on the UI thread with
        /// the same sender and arguments.
        /// </summary>
        private void protectManager_CheckChange(object sender, ChangeStateEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(protectManagerChangeStateAction, new[] { sender, e });
                return;
            }

            // ItemCheck is detached so these programmatic changes don't call back into the protect
            // manager or show the live-protect message.
            ltvFiles.ItemCheck -= new ItemCheckEventHandler(ltvFiles_ItemCheck);

            foreach (ListViewItem item in ltvFiles.Items)
            {
                string fileTag = item.Tag.ToString();
                bool isProtect = trvFolders.protectManager.IsFileProtected(fileTag);
                // XOR is true only when checkbox and manager disagree, so only mismatched items
                // are touched.
                if (item.Checked ^ isProtect)
                {
                    item.Checked = isProtect;
                }
            }
            ltvFiles.ItemCheck += new ItemCheckEventHandler(ltvFiles_ItemCheck);
        }

		/// <summary>
		/// Recolours every listed item from the live manager, and only while live protection is
		/// enabled.
		/// </summary>
		private void _liveProtectManager_ChangeState(object sender, ChangeStateEventArgs e)
		{
            if (enableLiveProtect)
            {

                foreach (ListViewItem item in ltvFiles.Items)
                {
                    string fileTag = item.Tag.ToString();

                    bool isProtect = trvFolders._liveProtectManager.IsFileProtected(fileTag);
                    SetLiveProtectState(item, isProtect);
                }
            }
		}

		private void ltvFiles_SubItemClicked(object sender, SubItemEventArgs e)
		{
			// Editing opens only on the version column and only for items with at least two
			// versions. With zero or one version the cell stays plain.
			if(versionProvider != null && e.SubItemIndex == versionProvider.GetVersionColumn())
			{
				Array versions = versionProvider.GetVersionsForItem(e.ListViewItem.Tag);
				if(versions.Length < 2) return;

				// Set before the combo is filled because assigning SelectedItem below can raise
				// SelectedIndexChanged, whose handler reads editingItem.
				editingItem = e.ListViewItem;
				
				ddlVersion.Items.Clear();
				foreach(object version in versions)
				{
					ddlVersion.Items.Add(version);
				}
				ddlVersion.SelectedItem = versionProvider.GetCurrentVersion(e.ListViewItem.Tag);

				ltvFiles.StartEditing(ddlVersion, e.ListViewItem, e.SubItemIndex);
			}
		}

		/// <summary>
		/// Only version-column cells of items with two or more versions are painted here, as a
		/// combo-like cell. Every other cell gets Cancel set and nothing drawn.
		/// </summary>
		private void ltvFiles_CustomDraw(object sender, CustomDrawEventArgs e)
		{
			if(versionProvider == null || e.SubItem != versionProvider.GetVersionColumn())
			{
				e.Cancel = true;
				return;
			}

			Array versions = versionProvider.GetVersionsForItem(e.Item.Tag);
			
			if(versions.Length < 2)
			{
				e.Cancel = true;
				return;
			}

			string text = e.Item.SubItems[e.SubItem].Text;
			Graphics g = e.Graphics;

			// The clip is one pixel in from the left and one pixel shorter: Rect (100, 20, 80, 17)
			// clips to (101, 20, 79, 16).
			Rectangle clipRect = new Rectangle(e.Rect.X + 1, e.Rect.Y, e.Rect.Width - 1, e.Rect.Height - 1);
			g.SetClip(clipRect);

			if(e.Item.Selected)
				g.FillRectangle(SystemBrushes.Highlight, e.Rect);
			else
			{
				using(Brush brush = new SolidBrush(ltvFiles.BackColor))
				{
					g.FillRectangle(brush, e.Rect);
				}
			}

			StringFormat format = new StringFormat();
			format.FormatFlags = StringFormatFlags.NoWrap;
			format.Trimming = StringTrimming.EllipsisCharacter;

			// A 16-pixel button sits flush right; with Right at 180 it starts at x 164.
			ControlPaint.DrawComboButton(g, e.Rect.Right - 16, e.Rect.Top, 16, 16, ButtonState.Flat);

			// Text starts 4 pixels in and leaves 16 pixels for the button plus 8 for padding:
			// width 80 gives a 56-pixel text area from x 104.
			Rectangle rect = new Rectangle(e.Rect.X + 4, e.Rect.Y, e.Rect.Width - 16 - 8, e.Rect.Height);
			if(e.Item.Selected)
			{
				g.DrawString(text, ltvFiles.Font, SystemBrushes.HighlightText, rect, format);
			}
			else
			{
				using(Brush brush = new SolidBrush(ltvFiles.ForeColor))
				{
					g.DrawString(text, ltvFiles.Font, brush, rect, format);
				}
			}
		}

		/// <summary>
		/// Commits the chosen version, then rebuilds the row from the provider's data for that
		/// version.
		/// </summary>
		private void ltvFiles_SubItemEndEditing(object sender, SubItemEndEditingEventArgs e)
		{
			versionProvider.SetCurrentVersion(e.ListViewItem.Tag, ddlVersion.SelectedItem);

			ListViewItemData data = DataProvider.GetSubItemsForItem(e.ListViewItem.Tag);

			ltvFiles.BeginUpdate();
			// RemoveAt(0) runs until one subitem remains, for example two removals for three
			// subitems. SetDataToItem then overwrites that one's text and appends the rest.
			while(e.ListViewItem.SubItems.Count != 1)
			{
				e.ListViewItem.SubItems.RemoveAt(0);
			}
			
			SetDataToItem(e.ListViewItem, data);

			ltvFiles.EndUpdate();

			editingItem = null;
		}

		/// <summary>
		/// Applies each drop-down change at once, in the same way as ltvFiles_SubItemEndEditing,
		/// but leaves editingItem set so editing can continue.
		/// </summary>
		private void ddlVersion_SelectedIndexChanged(object sender, EventArgs e)
		{
			versionProvider.SetCurrentVersion(editingItem.Tag, ddlVersion.SelectedItem);

			ListViewItemData data = DataProvider.GetSubItemsForItem(editingItem.Tag);

			ltvFiles.BeginUpdate();
			while(editingItem.SubItems.Count != 1)
			{
				editingItem.SubItems.RemoveAt(0);
			}

			SetDataToItem(editingItem, data);

			ltvFiles.EndUpdate();
		}

		/// <summary>
		/// One column per provider column name, each sized by the provider's width for that name.
		/// </summary>
		private void LoadColumns()
		{
			ltvFiles.BeginUpdate();
			ltvFiles.Columns.Clear();

			foreach(string column in DataProvider.GetColumnNames())
			{
				ColumnHeader header = new ColumnHeader();
				header.Text = column;

				header.Width = DataProvider.GetColumnWidth(column);

				ltvFiles.Columns.Add(header);
			}
			
			ltvFiles.EndUpdate();
		}

		private void SetLiveProtectState(ListViewItem item, bool isProtect)
		{
			// Non-live items go back to plain black, not to the list's ForeColor.
			if(isProtect)
				item.ForeColor = Color.Green;
			else
				item.ForeColor = Color.Black;
		}

		private void trvFolders_ThrowMessageBox(object sender, EventArgs e)
		{
			OnThrowMessageBox();
		}

		/// <summary>
		/// Shared by the tree's ThrowMessageBox event and the refused uncheck in
		/// ltvFiles_ItemCheck; subclasses can override it.
		/// </summary>
		protected virtual void OnThrowMessageBox()
		{
			ElriVia.Show(this, Resources.MB_ProtectManager_FilesLiveProtected, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		/// <summary>
		/// Nothing is deleted here. The Tags of the selected items are handed to Command
		/// subscribers as a "Delete" command, and with no selection nothing is raised.
		/// </summary>
		private void mniDelete_Click(object sender, EventArgs e)
		{
			if(ltvFiles.SelectedItems.Count < 1)
				return;

			ArrayList tags = new ArrayList();
			foreach(ListViewItem selected in ltvFiles.SelectedItems)
			{
				tags.Add(selected.Tag);
			}

			OnCommand(new CommandEventArgs("Delete", tags));
		}

		/// <summary>
		/// The provider is stored on the tree, and the list reads columns and files through this
		/// same property.
		/// </summary>
		public ITreeDataProvider DataProvider
		{
			get
			{
				return trvFolders.TreeDataProvider;
			}

			set
			{
				trvFolders.TreeDataProvider = value;
			}
		}

		public IVersionProvider VersionProvider
		{
			get
			{
				return versionProvider;
			}
			set
			{
				versionProvider = value;
			}
		}

		public ProtectManager ProtectManager
		{
			get
			{
				return trvFolders.protectManager;
			}
			set
			{
				trvFolders.protectManager = value;
			}
		}

		public ProtectManager LiveProtectManager
		{
			get
			{
				return trvFolders._liveProtectManager;
			}
		}

        public StateTreeView TreeViewControl
        {
            get { return trvFolders; }
        }

		public bool EnableLiveProtect
		{
			get
			{
				return enableLiveProtect;
			}
			set
			{
				enableLiveProtect = value;
			}
		}

		/// <summary>
		/// Controls only visibility; mncListView_Popup separately enables the item when something
		/// is selected.
		/// </summary>
		public bool EnableDeleteFromServer
		{
			get
			{
				return mniDelete.Visible;
			}
			set
			{
				mniDelete.Visible = value;
			}
		}




        /// <summary>
        /// Reports whether any considered item is protected and whether any is not, stopping once
        /// both are true. For an empty list or no selection both stay false, so the matching menu
        /// items are disabled.
        /// </summary>
        private void ProtectCount(out bool existProtect, out bool existNotProtect, ProtectManager protectManager, bool selectedOnly)
        {
            existProtect = false;
            existNotProtect = false;


            foreach (ListViewItem item in ltvFiles.Items)
            {
                if (selectedOnly && !item.Selected)
                {
                    continue;
                }
                string fileTag = item.Tag.ToString();
                bool isProtect = protectManager.IsFileProtected(fileTag);
                if (isProtect)
                {
                    existProtect = true;
                }
                else
                {
                    existNotProtect = true;
                }

                if (existProtect && existNotProtect)
                {
                    break;
                }
            }
        }

		/// <summary>
		/// Select and Deselect look at all items because CheckAll acts on all of them. The live
		/// items look only at selected items because their handlers act only on the selection.
		/// </summary>
		private void mncListView_Popup(object sender, System.EventArgs e)
		{
		    bool existProtect, existNotProtect;
            ProtectCount(out existProtect, out existNotProtect, trvFolders.protectManager, false);
            mniDeselect.Enabled = existProtect;
            mniSelect.Enabled = existNotProtect;

		    mniDisableLiveProtect.Visible = enableLiveProtect;
		    mniEnableLiveProtect.Visible = enableLiveProtect;

		    if (enableLiveProtect)
            {
                ProtectCount(out existProtect, out existNotProtect, trvFolders._liveProtectManager, true);
                mniDisableLiveProtect.Enabled = existProtect;
                mniEnableLiveProtect.Enabled = existNotProtect;
            }

		    mniDelete.Enabled = ltvFiles.SelectedItems.Count > 0;
		}

		/// <summary>
		/// Each selected file is added to the live manager by its tag string. Items already
		/// live-protected are passed to the manager again.
		/// </summary>
		private void mniEnableLiveProtect_Click(object sender, System.EventArgs e)
		{
			foreach(ListViewItem item in ltvFiles.SelectedItems)
			{
				string fileTag = item.Tag.ToString();
				trvFolders._liveProtectManager.AddProtectFile(fileTag);
			}
		}

		private void mniDisableLiveProtect_Click(object sender, System.EventArgs e)
		{
			foreach(ListViewItem item in ltvFiles.SelectedItems)
			{
				string fileTag = item.Tag.ToString();
				trvFolders._liveProtectManager.RemoveProtectFile(fileTag);
			}
		}

		private void mniLarge_Click(object sender, System.EventArgs e)
		{
			ltvFiles.View = View.LargeIcon;
		}

		private void mniDetails_Click(object sender, System.EventArgs e)
		{
			ltvFiles.View = View.Details;
		}
		private void mniSmal_Click(object sender, System.EventArgs e)
		{
			ltvFiles.View = View.SmallIcon;		
		}

		private void mniList_Click(object sender, System.EventArgs e)
		{
			ltvFiles.View = View.List;	
		}

		/// <summary>
		/// All four view items are unchecked first, so only the one matching the current view ends
		/// up checked.
		/// </summary>
		private void mniView_Popup(object sender, System.EventArgs e)
		{
			mniLarge.Checked = false;
			mniDetails.Checked = false;
			mniSmal.Checked = false;
			mniList.Checked = false;
			switch(ltvFiles.View)
			{
				case View.Details:
				{
					mniDetails.Checked = true;
					break;
				}
				case View.LargeIcon:
				{
					mniLarge.Checked = true;
					break;
				}
				case View.List:
				{
					mniList.Checked = true;
					break;
				}
				case View.SmallIcon:
				{
					mniSmal.Checked = true;
					break;
				}

			}
		}

		/// <summary>
		/// Does nothing until a folder is selected in the tree.
		/// </summary>
		private void mniSelect_Click(object sender, System.EventArgs e)
		{
			if(trvFolders.SelectedNode == null) return;

			CheckAll(true);
		}

		private void mniDeselect_Click(object sender, System.EventArgs e)
		{
			if(trvFolders.SelectedNode == null) return;
			
			CheckAll(false);
		}

		/// <summary>
		/// Files are accepted only when the provider's exact type is FSDataProvider, so subclasses
		/// don't qualify. Otherwise the drop effect is left at its default.
		/// </summary>
		private void DirsAndFilesProtect_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			SysLog.Info("drag entered");

			if(e.Data.GetDataPresent(DataFormats.FileDrop, false) && DataProvider.GetType() == typeof(FSDataProvider))
				e.Effect = DragDropEffects.All;
		}

		/// <summary>
		/// Directories go through AddProtectDir, and every other path, including ones that no
		/// longer exist, through AddProtectFile.
		/// </summary>
		private void DirsAndFilesProtect_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			var files = (String[])e.Data.GetData(DataFormats.FileDrop);
			foreach(var file in files)
			{

				if(!Directory.Exists(file))
					trvFolders.protectManager.AddProtectFile(file);
				else
					trvFolders.protectManager.AddProtectDir(file);
			}
		}

		/// <summary>
		/// Builds the child controls and attaches every list, combo and menu handler, so ItemCheck
		/// is already live when the constructor subscribes to the managers.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DirsAndFilesProtect));
			this.pnlFolders = new System.Windows.Forms.Panel();
			this.trvFolders = new ExplorerTreeView();
			this.fcSplitter = new System.Windows.Forms.Splitter();
			this.pnlFiles = new System.Windows.Forms.Panel();
			this.ddlVersion = new SilentComboBox();
			this.ltvFiles = new DorbeVex.Client.Library.UI.Controls.EditingListView();
			this.mncListView = new System.Windows.Forms.ContextMenu();
			this.mniView = new System.Windows.Forms.MenuItem();
			this.mniLarge = new System.Windows.Forms.MenuItem();
			this.mniDetails = new System.Windows.Forms.MenuItem();
			this.mniSmal = new System.Windows.Forms.MenuItem();
			this.mniList = new System.Windows.Forms.MenuItem();
			this.mniSelect = new System.Windows.Forms.MenuItem();
			this.mniDeselect = new System.Windows.Forms.MenuItem();
			this.mniEnableLiveProtect = new System.Windows.Forms.MenuItem();
			this.mniDisableLiveProtect = new System.Windows.Forms.MenuItem();
			this.mniDelete = new System.Windows.Forms.MenuItem();
			this.pnlFolders.SuspendLayout();
			this.pnlFiles.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlFolders
			// 
			this.pnlFolders.Controls.Add(this.trvFolders);
			resources.ApplyResources(this.pnlFolders, "pnlFolders");
			this.pnlFolders.Name = "pnlFolders";
			// 
			// trvFolders
			// 
			resources.ApplyResources(this.trvFolders, "trvFolders");
			this.trvFolders.ItemHeight = 16;
			this.trvFolders.Name = "trvFolders";
			this.trvFolders.TreeDataProvider = null;
			this.trvFolders.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.trvFolders_AfterSelect);
			// 
			// fcSplitter
			// 
			resources.ApplyResources(this.fcSplitter, "fcSplitter");
			this.fcSplitter.Name = "fcSplitter";
			this.fcSplitter.TabStop = false;
			// 
			// pnlFiles
			// 
			this.pnlFiles.Controls.Add(this.ddlVersion);
			this.pnlFiles.Controls.Add(this.ltvFiles);
			resources.ApplyResources(this.pnlFiles, "pnlFiles");
			this.pnlFiles.Name = "pnlFiles";
			// 
			// ddlVersion
			// 
			this.ddlVersion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ddlVersion.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			resources.ApplyResources(this.ddlVersion, "ddlVersion");
			this.ddlVersion.Items.AddRange(new object[] {
				resources.GetString("ddlVersion.Items"),
				resources.GetString("ddlVersion.Items1"),
				resources.GetString("ddlVersion.Items2"),
				resources.GetString("ddlVersion.Items3"),
				resources.GetString("ddlVersion.Items4"),
				resources.GetString("ddlVersion.Items5"),
				resources.GetString("ddlVersion.Items6")});
			this.ddlVersion.Name = "ddlVersion";
			this.ddlVersion.SelectedIndexChanged += new System.EventHandler(this.ddlVersion_SelectedIndexChanged);
			// 
			// ltvFiles
			// 
			this.ltvFiles.AllowColumnReorder = true;
			this.ltvFiles.CheckBoxes = true;
			this.ltvFiles.ContextMenu = this.mncListView;
			resources.ApplyResources(this.ltvFiles, "ltvFiles");
			this.ltvFiles.DoubleClickActivation = false;
			this.ltvFiles.FullRowSelect = true;
			this.ltvFiles.GridLines = true;
			this.ltvFiles.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.ltvFiles.Name = "ltvFiles";
			this.ltvFiles.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.ltvFiles.UseCompatibleStateImageBehavior = false;
			this.ltvFiles.View = System.Windows.Forms.View.Details;
			this.ltvFiles.SubItemClicked += new DorbeVex.Client.Library.UI.Controls.SubItemEventHandler(this.ltvFiles_SubItemClicked);
			this.ltvFiles.CustomDraw += new DorbeVex.Client.Library.UI.Controls.CustomDrawHandler(this.ltvFiles_CustomDraw);
			this.ltvFiles.SelectedIndexChanged += new System.EventHandler(this.ltvFiles_SelectedIndexChanged);
			this.ltvFiles.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.ltvFiles_ItemCheck);
			this.ltvFiles.SubItemEndEditing += new DorbeVex.Client.Library.UI.Controls.SubItemEndEditingEventHandler(this.ltvFiles_SubItemEndEditing);
			// 
			// mncListView
			// 
			this.mncListView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.mniView,
				this.mniSelect,
				this.mniDeselect,
				this.mniEnableLiveProtect,
				this.mniDisableLiveProtect,
				this.mniDelete});
			this.mncListView.Popup += new System.EventHandler(this.mncListView_Popup);
			// 
			// mniView
			// 
			this.mniView.Index = 0;
			this.mniView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.mniLarge,
				this.mniDetails,
				this.mniSmal,
				this.mniList});
			resources.ApplyResources(this.mniView, "mniView");
			this.mniView.Popup += new System.EventHandler(this.mniView_Popup);
			// 
			// mniLarge
			// 
			this.mniLarge.Index = 0;
			resources.ApplyResources(this.mniLarge, "mniLarge");
			this.mniLarge.Click += new System.EventHandler(this.mniLarge_Click);
			// 
			// mniDetails
			// 
			this.mniDetails.Index = 1;
			resources.ApplyResources(this.mniDetails, "mniDetails");
			this.mniDetails.Click += new System.EventHandler(this.mniDetails_Click);
			// 
			// mniSmal
			// 
			this.mniSmal.Index = 2;
			resources.ApplyResources(this.mniSmal, "mniSmal");
			this.mniSmal.Click += new System.EventHandler(this.mniSmal_Click);
			// 
			// mniList
			// 
			this.mniList.Index = 3;
			resources.ApplyResources(this.mniList, "mniList");
			this.mniList.Click += new System.EventHandler(this.mniList_Click);
			// 
			// mniSelect
			// 
			this.mniSelect.Index = 1;
			resources.ApplyResources(this.mniSelect, "mniSelect");
			this.mniSelect.Click += new System.EventHandler(this.mniSelect_Click);
			// 
			// mniDeselect
			// 
			this.mniDeselect.Index = 2;
			resources.ApplyResources(this.mniDeselect, "mniDeselect");
			this.mniDeselect.Click += new System.EventHandler(this.mniDeselect_Click);
			// 
			// mniEnableLiveProtect
			// 
			this.mniEnableLiveProtect.Index = 3;
			resources.ApplyResources(this.mniEnableLiveProtect, "mniEnableLiveProtect");
			this.mniEnableLiveProtect.Click += new System.EventHandler(this.mniEnableLiveProtect_Click);
			// 
			// mniDisableLiveProtect
			// 
			this.mniDisableLiveProtect.Index = 4;
			resources.ApplyResources(this.mniDisableLiveProtect, "mniDisableLiveProtect");
			this.mniDisableLiveProtect.Click += new System.EventHandler(this.mniDisableLiveProtect_Click);
			// 
			// mniDelete
			// 
			this.mniDelete.Index = 5;
			resources.ApplyResources(this.mniDelete, "mniDelete");
			this.mniDelete.Click += new System.EventHandler(this.mniDelete_Click);
			// 
			// DirsAndFilesProtect
			// 
			this.AllowDrop = true;
			this.Controls.Add(this.pnlFiles);
			this.Controls.Add(this.fcSplitter);
			this.Controls.Add(this.pnlFolders);
			this.Name = "DirsAndFilesProtect";
			resources.ApplyResources(this, "$this");
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.DirsAndFilesProtect_DragDrop);
			this.DragEnter += new System.Windows.Forms.DragEventHandler(this.DirsAndFilesProtect_DragEnter);
			this.pnlFolders.ResumeLayout(false);
			this.pnlFiles.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Disposes the designer's component container before the base control is disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}

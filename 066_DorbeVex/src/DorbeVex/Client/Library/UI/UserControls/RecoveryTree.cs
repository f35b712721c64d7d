/*
 * A WinForms control that shows a folder tree beside a checkable file list, for choosing files to
 * recover. Selecting a folder fills the list from Storage: one row per terminal node, each built
 * from GetSubItemsFor data. Storage lives on the tree view, so it must be set before
 * LoadStartNodes builds the columns and loads the tree. Checking a row writes Node.IsChecked and
 * asks the tree to refresh its check states. When a VersionProvider is set, items with two or more
 * versions get a combo in the version column; choosing a version there rebuilds that row from
 * Storage.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Specialized;
using DorbeVex.Common;
using DorbeVex.Library.Core;

using DorbeVex.Client.Library.UI.Controls;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.FileSystem;
using DorbeVex.Client.Library.Core.Recovery;
using DorbeVex.Client.Library.UI.Tools;
using DorbeVex.Client.Library.Backup;

namespace DorbeVex.Client.Library.UI.UserControls
{
	public class RecoveryTree : UserControl
	{
		private Panel pnlFolders;
		private Panel pnlFiles;
		private ContextMenuStrip mncListView;
		private ToolStripMenuItem mniSelect;
		private ToolStripMenuItem mniDeselect;
		private RecoveryTreeView trvFolders;
		private EditingListView ltvFiles;
		private SilentComboBox cmbFileVersion;
		private Splitter fcSplitter;
		private ToolStripMenuItem mniDelete;
		/// <summary>
		/// Optional. While null, version editing and the combo-style drawing of the version column
		/// are both skipped.
		/// </summary>
		private IVersionProvider versionProvider;

	    public RecoveryTree()
		{
			InitializeComponent();
            // Set here, after InitializeComponent, because trvFolders does not exist until the
            // designer code creates it.
            trvFolders.RecoveryTree = this;
		}

        /// <summary>
        /// Storage must be set first, because the column names and widths come from it; the tree is
        /// loaded only after the list columns are built.
        /// </summary>
        public void LoadStartNodes()
        {
            // Files
            ltvFiles.BeginUpdate();
            try
            {
                ltvFiles.Clear();
                ltvFiles.Columns.Clear();

                foreach (string columnName in Storage.GetColumnNames())
                {
                    ColumnHeader columnHeader = new ColumnHeader();
                    columnHeader.Text = columnName;
                    columnHeader.Width = Storage.GetColumnWidth(columnName);
                    ltvFiles.Columns.Add(columnHeader);
                }

                ltvFiles.SmallImageList = ImagesProvider.Instance.ImagesSmall;
            }
            finally
            {
                ltvFiles.EndUpdate();
            }

            // Folders
            trvFolders.LoadStartNodes();
        }

        /// <summary>
        /// Has no field of its own and passes straight through to the tree view, so both controls
        /// always use the same storage instance.
        /// </summary>
        public ICloudStorage Storage
        {
            get
            {
                return trvFolders.Storage; 
            }
            set
            {
                trvFolders.Storage = value; 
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

		public void RefreshList()
		{
			if (trvFolders.SelectedNode == null)
				return;
			ShowFilesFor(trvFolders.SelectedNode);
		}

		/// <summary>
		/// IsChecked is written even while ignoreCheckEvents is set, so CheckAll still records
		/// every item's state; only the tree refresh is held back.
		/// </summary>
		private void ltvFiles_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			Node node = ltvFiles.Items[e.Index].Tag as Node;
			if (node == null)
				return;

			node.IsChecked = e.NewValue == CheckState.Checked;

			if (ignoreCheckEvents)
				return;

			trvFolders.RefreshCheckStates();
		}

	    private bool ignoreCheckEvents;
        private void CheckAll(bool check)
        {
            // Without this flag, each item's change would start its own RefreshCheckStates; with
            // it, there is a single refresh after the loop.
            ignoreCheckEvents = true;
            foreach (ListViewItem item in ltvFiles.Items)
                item.Checked = check;
            ignoreCheckEvents = false;

            trvFolders.RefreshCheckStates();
        }

		private void trvFolders_AfterSelect(object sender, TreeViewEventArgs e)
		{
			TreeNode tn = e.Node;
			ShowFilesFor(tn);
		}

        private void ShowFilesFor(TreeNode tn)
		{
			ltvFiles.BeginUpdate();
			try
			{
				ltvFiles.Items.Clear();
				// Verify Tag is a Node
				if (tn == null || tn.Tag == null)
				{
					ltvFiles.EndUpdate();
					return;
				}
				// Get node information
				Node folder = tn.Tag as Node;
				if (folder == null)
					return;
				ltvFiles.Items.AddRange(GetFiles(folder));
			}
			finally
			{
				ltvFiles.EndUpdate();
			}
		}

		/// <summary>
		/// Returns one item per terminal node of the folder. If any row's data fails, the error is
		/// logged with the folder and an empty array is returned, never a partial list.
		/// </summary>
		private ListViewItem[] GetFiles(Node folder)
		{
            var nodes = Storage.GetTerminalNodesFor(folder);
			ListViewItem[] items = new ListViewItem[nodes.Count];

			for (int i = 0; i < nodes.Count; i++)
			{
				// Get subitems
				try
				{
					var data = Storage.GetSubItemsFor(nodes[i]);
					items[i] = new ListViewItem();
					SetDataToItem(items[i], data);
				}
				catch (Exception e)
				{
					SysLog.Error(e, folder);
					return new ListViewItem[0];
				}
			}
			return items;
		}

		private void SetDataToItem(ListViewItem listItem, ListViewItemData data)
		{
			// Set Text
			listItem.Text = data.SubItems[0];
			for (int i = 1; i < data.SubItems.Length; i++)
				listItem.SubItems.Add(data.SubItems[i]);
		    // The icon is chosen from the file name in the item text, looked up as a file.
		    listItem.ImageIndex = ImagesProvider.Instance.GetImageIndex(listItem.Text, NodeType.File);
			listItem.Checked = data.IsChecked;
			listItem.Tag = data.Tag;
		}

		private void ltvFiles_SubItemClicked(object sender, SubItemEventArgs e)
		{
            // Clicks on any column other than the provider's version column are ignored.
            if (versionProvider != null && e.SubItemIndex == versionProvider.GetVersionColumn())
			{
                Array availableVersions = versionProvider.GetVersionsForItem(e.ListViewItem.Tag);
				// With fewer than two versions there is nothing to choose, so no editor opens;
				// CustomDraw uses the same test before drawing the combo.
				if (availableVersions.Length < 2)
					return;

				// Kept so that cmbFileVersion_SelectedIndexChanged knows which row to update while
				// the editor is open.
				editingItem = e.ListViewItem;
                cmbFileVersion.Items.Clear();
                foreach (object version in availableVersions)
                    cmbFileVersion.Items.Add(version);
                cmbFileVersion.SelectedItem = versionProvider.GetCurrentVersion(e.ListViewItem.Tag);
				ltvFiles.StartEditing(cmbFileVersion, e.ListViewItem, e.SubItemIndex);
			}
		}

		private ListViewItem editingItem;

		private void ltvFiles_SubItemEndEditing(object sender, SubItemEndEditingEventArgs e)
		{
            versionProvider.SetCurrentVersion(e.ListViewItem.Tag, cmbFileVersion.SelectedItem);
            ltvFiles.BeginUpdate();
            try
            {
                ListViewItemData data = Storage.GetSubItemsFor(e.ListViewItem.Tag as Node);
                // Subitem 0 holds the item's own text, so subitems are removed until one remains,
                // and SetDataToItem then overwrites Text and appends fresh ones; three subitems
                // means two removals.
                while (e.ListViewItem.SubItems.Count != 1)
                    e.ListViewItem.SubItems.RemoveAt(0);
                SetDataToItem(e.ListViewItem, data);
            }
            finally
            {
                ltvFiles.EndUpdate();
                editingItem = null;
            }
		}

		private void cmbFileVersion_SelectedIndexChanged(object sender, EventArgs e)
		{
            // Each new choice is applied at once, so the row shows that version's data while the
            // combo is still open.
            versionProvider.SetCurrentVersion(editingItem.Tag, cmbFileVersion.SelectedItem);

			ltvFiles.BeginUpdate();
			while (editingItem.SubItems.Count != 1)
				editingItem.SubItems.RemoveAt(0);
			try
			{
                ListViewItemData data = Storage.GetSubItemsFor(editingItem.Tag as Node);

				SetDataToItem(editingItem, data);
			}
			finally
			{
				ltvFiles.EndUpdate();
			}
		}

		private void ltvFiles_CustomDraw(object sender, CustomDrawEventArgs e)
		{
            // Only the version column of an item with two or more versions is painted here; every
            // other cell sets Cancel.
            if ((versionProvider == null) || (e.SubItem != versionProvider.GetVersionColumn()))
			{
				e.Cancel = true;
				return;
			}

            Array a = versionProvider.GetVersionsForItem(e.Item.Tag);
			if (a.Length < 2)
			{
				e.Cancel = true;
				return;
			}
			#region Draw item
			string text = e.Item.SubItems[e.SubItem].Text;
			Graphics g = e.Graphics;
		    // The clip is one pixel narrower on the left and one shorter at the bottom, so the
		    // fills below stay inside it.
		    Rectangle rc = new Rectangle(e.Rect.X + 1, e.Rect.Y, e.Rect.Width - 1, e.Rect.Height - 1);
			g.SetClip(rc);
			// Fill the background
			if (e.Item.Selected)
				g.FillRectangle(System.Drawing.SystemBrushes.Highlight, e.Rect);
			else
			{
				using (Brush image = new SolidBrush(ltvFiles.BackColor))
					g.FillRectangle(image, e.Rect);
			}
			// Draw combobox
			Rectangle c = new Rectangle(e.Rect.Right - 16, e.Rect.Top, 16, 16);
			ControlPaint.DrawComboButton(g, c, ButtonState.Flat);

			// Text rectangle
			Rectangle r = new Rectangle(e.Rect.X + 4, e.Rect.Y, e.Rect.Width - 16 - 8, e.Rect.Height);
			if (e.Item.Selected)
				g.DrawString(text, ltvFiles.Font, SystemBrushes.HighlightText, r, stringFormat);
			else
			{
				using (Brush text1 = new SolidBrush(ltvFiles.ForeColor))
					g.DrawString(text, ltvFiles.Font, text1, r, stringFormat);
			}
			#endregion
		}

		/// <summary>
		/// Shared by every draw: no wrapping, and long version text ends in an ellipsis.
		/// </summary>
		private StringFormat stringFormat = new StringFormat(StringFormatFlags.NoWrap) { Trimming = StringTrimming.EllipsisCharacter };

		#region CONTEXT_MENU

		private void mniDelete_Click(object sender, EventArgs e)
		{
			ListView.SelectedListViewItemCollection items = ltvFiles.SelectedItems;
			if (items.Count == 0)
				return;
			// Only rows whose tag is a Node take part in the delete.
			var listItems = items.Cast<ListViewItem>().Select(lvi => lvi.Tag).OfType<Node>().ToList();
			if (listItems.Count == 0)
				return;

			// One ID collection per selected file, holding the FDLIST_FileID of every one of its
			// versions.
			var deleteItems = new DorbeVex.Client.Library.Core.Delete.StringCollectionCollection();
			foreach (Node node in listItems)
			{
				StringCollection ids = new StringCollection();
				foreach (NodeVersion node2 in node.Versions) ids.Add(node2.FDLIST_FileID);
				deleteItems.Add(ids);
			}
			// Nodes are deleted and rows removed only if DeleteFiles returns true.
			if (FrmDelete.DeleteFiles(this.ParentForm, deleteItems))
			{
			    listItems.ForEach(f => f.Delete());
				foreach (ListViewItem item in items)
					item.Remove(); 
			}
		}

		private void mniSelect_Click(object sender, EventArgs e)
		{
			// With no folder selected there are no rows to check.
			if (trvFolders.SelectedNode == null)
				return;
			CheckAll(true);
		}

		private void mniDeselect_Click(object sender, EventArgs e)
		{
			if (trvFolders.SelectedNode == null)
				return;
			CheckAll(false);
		}

		private void mncListView_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Delete needs at least one selected row; Select and Deselect stay enabled.
			mniDelete.Enabled = ltvFiles.SelectedItems.Count > 0;
		}

		#endregion

		#region Designer

	    private IContainer components;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RecoveryTree));
			this.pnlFolders = new System.Windows.Forms.Panel();
			this.trvFolders = new DorbeVex.Client.Library.UI.UserControls.RecoveryTreeView();
			this.fcSplitter = new System.Windows.Forms.Splitter();
			this.pnlFiles = new System.Windows.Forms.Panel();
			this.cmbFileVersion = new DorbeVex.Client.Library.UI.Controls.SilentComboBox();
			this.ltvFiles = new DorbeVex.Client.Library.UI.Controls.EditingListView();
			this.mncListView = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.mniSelect = new System.Windows.Forms.ToolStripMenuItem();
			this.mniDeselect = new System.Windows.Forms.ToolStripMenuItem();
			this.mniDelete = new System.Windows.Forms.ToolStripMenuItem();
			this.pnlFolders.SuspendLayout();
			this.pnlFiles.SuspendLayout();
			this.mncListView.SuspendLayout();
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
			this.trvFolders.Storage = null;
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
			this.pnlFiles.Controls.Add(this.cmbFileVersion);
			this.pnlFiles.Controls.Add(this.ltvFiles);
			resources.ApplyResources(this.pnlFiles, "pnlFiles");
			this.pnlFiles.Name = "pnlFiles";
			// 
			// cmbFileVersion
			// 
			this.cmbFileVersion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cmbFileVersion, "cmbFileVersion");
			this.cmbFileVersion.Name = "cmbFileVersion";
			this.cmbFileVersion.SelectedIndexChanged += new System.EventHandler(this.cmbFileVersion_SelectedIndexChanged);
			// 
			// ltvFiles
			// 
			this.ltvFiles.AllowColumnReorder = true;
			this.ltvFiles.CheckBoxes = true;
			this.ltvFiles.ContextMenuStrip = this.mncListView;
			resources.ApplyResources(this.ltvFiles, "ltvFiles");
			this.ltvFiles.DoubleClickActivation = false;
			this.ltvFiles.FullRowSelect = true;
			this.ltvFiles.MultiSelect = true;
			this.ltvFiles.GridLines = true;
			this.ltvFiles.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.ltvFiles.Name = "ltvFiles";
			this.ltvFiles.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.ltvFiles.UseCompatibleStateImageBehavior = false;
			this.ltvFiles.View = System.Windows.Forms.View.Details;
			this.ltvFiles.SubItemClicked += new DorbeVex.Client.Library.UI.Controls.SubItemEventHandler(this.ltvFiles_SubItemClicked);
			this.ltvFiles.SubItemEndEditing += new DorbeVex.Client.Library.UI.Controls.SubItemEndEditingEventHandler(this.ltvFiles_SubItemEndEditing);
			this.ltvFiles.CustomDraw += new DorbeVex.Client.Library.UI.Controls.CustomDrawHandler(this.ltvFiles_CustomDraw);
			this.ltvFiles.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(ltvFiles_ItemCheck);
			// 
			// mncListView
			// 
			resources.ApplyResources(this.mncListView, "mncListView");
			this.mncListView.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mniSelect,
            this.mniDeselect,
            this.mniDelete});
			this.mncListView.Name = "mncListView";
			this.mncListView.Opening += new System.ComponentModel.CancelEventHandler(this.mncListView_Opening);
			// 
			// mniSelect
			// 
			this.mniSelect.Name = "mniSelect";
			resources.ApplyResources(this.mniSelect, "mniSelect");
			this.mniSelect.Click += new System.EventHandler(this.mniSelect_Click);
			// 
			// mniDeselect
			// 
			this.mniDeselect.Name = "mniDeselect";
			resources.ApplyResources(this.mniDeselect, "mniDeselect");
			this.mniDeselect.Click += new System.EventHandler(this.mniDeselect_Click);
			// 
			// mniDelete
			// 
			this.mniDelete.Name = "mniDelete";
			resources.ApplyResources(this.mniDelete, "mniDelete");
			this.mniDelete.Click += new System.EventHandler(this.mniDelete_Click);
			// 
			// RecoveryTree
			// 
			this.AllowDrop = true;
			this.Controls.Add(this.pnlFiles);
			this.Controls.Add(this.fcSplitter);
			this.Controls.Add(this.pnlFolders);
			resources.ApplyResources(this, "$this");
			this.Name = "RecoveryTree";
			this.pnlFolders.ResumeLayout(false);
			this.pnlFiles.ResumeLayout(false);
			this.mncListView.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Disposes the designer container, which holds the context menu, then runs the base
		/// disposal.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion
	}
}

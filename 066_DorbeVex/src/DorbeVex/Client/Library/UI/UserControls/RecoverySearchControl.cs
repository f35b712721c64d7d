/*
 * Lets a user search stored file versions by name, date, size and type, lists the matches, and
 * recovers or deletes the selected ones. A search starts in btnSearch_Click, which builds a
 * SearchRequest and runs explorer.Storage.Search on a thread-pool thread. SearchDone flattens the
 * result tree into a file list and marshals it to PopulateListView, which backs a virtual list
 * view whose rows RetrieveVirtualItem builds on demand. RecoverSelected and DeleteSelected read
 * the selectedNodes field, which only SelectedNodes() fills, so a selection refresh from the
 * menu-opening handler or a command check must come first. The waitBox field is shared: the UI
 * thread opens it before each background call, and that call's completion callback closes it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.Delete;
using DorbeVex.Client.Library.Core.Enumerators;
using DorbeVex.Client.Library.Core.FileSystem;
using DorbeVex.Client.Library.Core.Recovery;
using DorbeVex.Client.Library.UI.Controls;
using DorbeVex.Client.Library.UI.Tools;
using DorbeVex.Client.Library.UI.OldWizards.Online.Recovery;
using DorbeVex.Common;
using DorbeVex.Library.Core;

namespace DorbeVex.Client.Library.UI.UserControls
{
	public class RecoverySearchControl : UserControl
	{
		/// <summary>
		/// Every DelegateCommand handed out by CmdRecover or CmdDelete is kept here so
		/// RefreshCommands can tell each one to re-evaluate when the selection changes.
		/// </summary>
		private readonly IList<ICommand> commands = new List<ICommand>();
		private readonly Explorer explorer;
		/// <summary>
		/// Set from the recovery-path dialog on each RecoverSelected call and passed on to
		/// RecoverStarter.
		/// </summary>
		private bool includeOriginalPath;
		private string recoveryPath;
		/// <summary>
		/// Non-null only while a search or delete runs in the background; the completion callback
		/// disposes it and sets it back to null.
		/// </summary>
		private WaitBox waitBox;

		private DelegateCommand cmdRecover;
		private DelegateCommand cmdDelete;

		/// <summary>
		/// Backs the virtual list: row index i shows listViewNodes[i]. It is null until the first
		/// search completes, and sorting reorders it in place.
		/// </summary>
		private List<Node> listViewNodes;
		/// <summary>
		/// Keyed by node rather than row index, so cached rows stay correct after a sort reorders
		/// listViewNodes; PopulateListView replaces it for every search.
		/// </summary>
		private CircularDictionary<Node, ListViewItem> listViewCache;
		/// <summary>
		/// Overwritten by each SelectedNodes() call; it is a snapshot, not a live view of the
		/// list's selection.
		/// </summary>
		private List<Node> selectedNodes;
		private System.ComponentModel.IContainer components;
		private SListView sListViewSearchResults;
		private ColumnHeader colName;
		private ColumnHeader colMachine;
		private ColumnHeader colLocation;
		private ColumnHeader colSize;
		private SColumnHeader colDate;
		private ColumnHeader colType;
		private SPanel panelSearchParams;
		private SPanel panelExpandosContainer;
		private Panel pnlExpandoSpace2;
		private Panel pnlExpandoSpace1;
		private SilentTextBox txtFileNamePart;
		private Label lbFilenamePart;
		private Label lbTitle;
		private Splitter splitterSearch;
		private ContextMenuStrip ctxMenu;
		private ToolStripMenuItem ctxMenu_recover;
		private ToolStripMenuItem ctxMenu_delete;
		private ComboBox comboVersions;
		private SExpando sExpandoWhen;
		private RadioButton rbDontRememberWhen;
		private RadioButton rbLastWeek;
		private RadioButton rbPastMonth;
		private RadioButton rbLastYear;
		private RadioButton rbSpecifyDates;
		private DateTimePicker dtpFrom;
		private DateTimePicker dtpTo;
		private Label lbFrom;
		private Label lbTo;
		private SExpando sExpandoWhat;
		private NumericUpDown nudSize;
		private RadioButton rbSizeSpecify;
		private RadioButton rbSizeLarge;
		private RadioButton rbSizeMedium;
		private RadioButton rbSizeSmall;
		private RadioButton rbDontRememberSize;
		private SilentComboBox cmbCriterion;
		private SExpando sExpandoType;
		private RadioButton rbDontRememberType;
		private SilentComboBox cmbFileType;
		private RadioButton rbSpecifyType;
		private ColorButton btnSearch;

		public RecoverySearchControl(Explorer explorer)
		{
			InitializeComponent();

			// Runs after InitializeComponent, so a null explorer throws only after the child
			// controls have been created.
			Guard.AgainstNull(explorer, "explorer");
			this.explorer = explorer;

			// White pixels are made transparent so the menu icons blend with the menu background.
			Bitmap img = ImageResource.MenuRecover.ToBitmap();
			img.MakeTransparent(Color.White);
			Bitmap imgDel = ImageResource.MenuDelete.ToBitmap();
			imgDel.MakeTransparent(Color.White);
			ctxMenu_recover.Image = img;
			ctxMenu_delete.Image = imgDel;

			FilesTypes.FillComboBoxByFilesTypes(cmbFileType);
			// The first entry added by FillComboBoxByFilesTypes is removed and the new first entry
			// is preselected; the eight common types below are appended after the filled list.
			cmbFileType.Items.RemoveAt(0);
			cmbFileType.SelectedItem = cmbFileType.Items[0];
			cmbFileType.SelectedIndex = 0;

			cmbFileType.Items.Add(new FileTypeWrapper(".doc", Resources.SS_Main_CommonFile_MSWord));
			cmbFileType.Items.Add(new FileTypeWrapper(".xls", Resources.SS_Main_CommonFile_MSExcel));
			cmbFileType.Items.Add(new FileTypeWrapper(".mdb", Resources.SS_Main_CommonFile_MSAccess));
			cmbFileType.Items.Add(new FileTypeWrapper(".pst", Resources.SS_Main_CommonFile_MSOutlook));
			cmbFileType.Items.Add(new FileTypeWrapper(".ppt", Resources.SS_Main_CommonFile_MSPowerpoint));
			cmbFileType.Items.Add(new FileTypeWrapper(".eml", Resources.SS_Main_CommonFile_MSOutlookExpress));
			cmbFileType.Items.Add(new FileTypeWrapper(".dat", Resources.SS_Main_CommonFile_Dat));
			cmbFileType.Items.Add(new FileTypeWrapper(".pdf", Resources.SS_Main_CommonFile_PDF));

			sListViewSearchResults.SmallImageList = ImagesProvider.Instance.ImagesSmall;

			// Both events are needed: in virtual mode, a shift-click range selection raises
			// VirtualItemsSelectionRangeChanged instead of SelectedIndexChanged.
			sListViewSearchResults.SelectedIndexChanged += Handle_RefreshCommands;
			sListViewSearchResults.VirtualItemsSelectionRangeChanged += Handle_RefreshCommands;

			// Applies the designer's initial radio-button states to the enabled state of the
			// pickers and combos.
			UpdateControls();
		}

		private void DeleteSelected()
		{
			// Builds one StringCollection per selected node, holding the file ID of every version
			// of that node. For example, nodes with 3 versions and 1 version give two collections
			// of 3 and 1 IDs, so each node's whole history is deleted.
			StringCollectionCollection paths = new StringCollectionCollection();
			foreach (Node node in selectedNodes)
			{
				StringCollection fileIds = new StringCollection();
				foreach (NodeVersion version in node.Versions)
				{
					fileIds.Add(version.FDLIST_FileID);
				}
				paths.Add(fileIds);
			}

			// If the delete dialog reports false, nothing is removed from the list and no
			// background work starts.
			if (!FrmDelete.DeleteFiles((Form) TopLevelControl, paths))
				return;

			waitBox = WaitBox.ShowBox("Updating search results...", Parent, this);
			Action<IList<Node>, IList<Node>> ac = (all, selected) =>
			                                      	{
			                                      		foreach (Node node in selected)
			                                      		{
			                                      			node.Delete();
			                                      		}
			                                      	};
			// node.Delete() runs on a thread-pool thread. The delegate is passed as
			// state so UpdateDone can call EndInvoke on it.
			ac.BeginInvoke(listViewNodes, selectedNodes, UpdateDone, ac);
		}

		/// <summary>
		/// Runs on the thread-pool thread that ran the delete. EndInvoke rethrows any exception
		/// from node.Delete, so the catch block handles failures. The list edits go through Invoke
		/// because list views must be changed on the UI thread.
		/// </summary>
		private void UpdateDone(IAsyncResult ar)
		{
			try
			{
				Action<IList<Node>, IList<Node>> ac = (Action<IList<Node>, IList<Node>>) ar.AsyncState;
				ac.EndInvoke(ar);

				Invoke(new Action<ListView>(lv =>
				                            	{
				                            		foreach (Node node in selectedNodes)
				                            		{
				                            			listViewNodes.Remove(node);
				                            		}
				                            		// Shrinking VirtualListSize by the removed count
				                            		// keeps it equal to listViewNodes.Count. For
				                            		// example, 10 rows with 3 deleted leave 7, so
				                            		// RetrieveVirtualItem never indexes past the list.
				                            		lv.VirtualListSize -= selectedNodes.Count;
				                            		lv.Refresh();
				                            	}), sListViewSearchResults);
			}
			catch (Exception ex)
			{
				string message = String.Format("There was an error while updating search results.{0}{1}", Environment.NewLine, ex.Message);
				SysLog.Error(ex, message);
				Invoke(new Action<string>(ShowError), message);
			}
			finally
			{
				// The finally block closes the wait box whether the delete succeeded or failed.
				if (waitBox != null)
				{
					waitBox.Dispose();
					waitBox = null;
				}
			}
		}

		private void RecoverSelected()
		{
			using (FrmRecoveryPath dlg = new FrmRecoveryPath() {Icon = ImageResource.ApplicationIcon})
			{
				if (dlg.ShowDialog() != DialogResult.OK)
					return;

				recoveryPath = dlg.RecoveryPath;
				includeOriginalPath = dlg.OriginalPathInclude;
			}

			// An empty path, or the default Recover folder beside the executable, is replaced with
			// the configured recovery folder.
			if (String.IsNullOrEmpty(recoveryPath) || recoveryPath == System.IO.Path.Combine(Application.StartupPath, "Recover"))
			{
				recoveryPath = ApplicationSettings.RecoveryFolder;
			}

			// Only each node's CurrentVersion is sent, so the version chosen in the Date Modified
			// column decides which copy is recovered.
			RecoverStarter.RecoverFiles(Global.Account, selectedNodes.ConvertAll(n => n.CurrentVersion.FDLIST_FileID_DeltaID),
			                            recoveryPath, includeOriginalPath);
		}

		#region handle events

		private void ctxMenu_Opening(object sender, CancelEventArgs e)
		{
			// The menu is suppressed when nothing is selected. Calling SelectedNodes here also
			// refreshes selectedNodes before either menu item's click handler reads it.
			if (SelectedNodes().Count == 0)
				e.Cancel = true;
		}

		private void ctxMenu_recover_Click(object sender, EventArgs e)
		{
			RecoverSelected();
		}

		private void ctxMenu_delete_Click(object sender, EventArgs e)
		{
			DeleteSelected();
		}

		private void Handle_RefreshCommands(object sender, EventArgs e)
		{
			RefreshCommands();
		}

		private void btnSearch_Click(object sender, EventArgs e)
		{
			// Only the date parts are compared, so From and To on the same day pass even if their
			// times differ.
			if (dtpFrom.Value.Date > dtpTo.Value.Date)
			{
				ElriVia.Show(this, Resources.MB_WrongStartingDate, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			// The wait box is shown before the asynchronous call starts, and SearchDone closes it
			// in its finally block.
			waitBox = WaitBox.ShowBox("Please wait until operation complete...", Parent, this);
			SearchRequest searchRequest = BuildSearchRequest();
			// Binding the search method to a Func lets BeginInvoke run it on a thread-pool thread.
			// The delegate is passed as state so SearchDone can call EndInvoke on it.
			Func<SearchRequest, Node> searchAction = explorer.Storage.Search;
			searchAction.BeginInvoke(searchRequest, SearchDone, searchAction);
		}

		private void SearchDone(IAsyncResult asyncResult)
		{
			Func<SearchRequest, Node> ac = (Func<SearchRequest, Node>)asyncResult.AsyncState;
			try
			{
				Node results = ac.EndInvoke(asyncResult);
				// One NodeSeparator is shared across all top-level children, so its Files list
				// gathers the files found under every child of the result.
				Node[] nodes = results.Children;

				NodeSeparator nodeSeparator = new NodeSeparator();
				foreach (Node node in nodes)
				{
					node.EnumerateWith(nodeSeparator);
				}

				// Invoke blocks this thread until PopulateListView has run on the UI thread, so
				// the wait box closes only after the list is filled.
				Invoke(new Action<List<Node>>(PopulateListView), nodeSeparator.Files);
			}
			catch (Exception ex)
			{
				string message = String.Format("There was an error while searching for the files.{0}{1}", Environment.NewLine,
				                               ex.Message);
				SysLog.Error(ex, message);
				Invoke(new Action<string>(ShowError), message);
			}
			finally
			{
				if (waitBox != null)
				{
					waitBox.Dispose();
					waitBox = null;
				}
			}
		}

		private void PopulateListView(List<Node> files)
		{
			listViewNodes = files;
			// A fresh 1000-entry cache is created because rows cached for the previous result set
			// belong to nodes that are no longer listed.
			listViewCache = new CircularDictionary<Node, ListViewItem>(1000);

			using (new LayoutUpdater(sListViewSearchResults))
			{
				sListViewSearchResults.Items.Clear();
				// Setting VirtualListSize makes the list ask RetrieveVirtualItem for visible rows;
				// no ListViewItems are created up front.
				sListViewSearchResults.VirtualListSize = listViewNodes.Count;
				sListViewSearchResults.Refresh();
			}
		}

		private void ShowError(string message)
		{
			ElriVia.Show(this, message, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Build the search request from the search parameters
		/// </summary>
		private SearchRequest BuildSearchRequest()
		{
			SearchRequest req = new SearchRequest();
			req.FileName = txtFileNamePart.Text.Trim();

			// Each preset range ends at midnight tomorrow, so anything stored today is included.
			// With today as day D, "last week" gives D-7 to D+1.
			if (rbLastWeek.Checked)
			{
				req.BackupDateFrom = DateTime.Today.AddDays(-7);
				req.BackupDateTo = DateTime.Today.AddDays(1);
			}

			if (rbPastMonth.Checked)
			{
				req.BackupDateFrom = DateTime.Today.AddMonths(-1);
				req.BackupDateTo = DateTime.Today.AddDays(1);
			}

			if (rbLastYear.Checked)
			{
				req.BackupDateFrom = DateTime.Today.AddYears(-1);
				req.BackupDateTo = DateTime.Today.AddDays(1);
			}

			// From is truncated to midnight, while To keeps its picker time and is moved one day
			// later.
			if (rbSpecifyDates.Checked)
			{
				req.BackupDateFrom = dtpFrom.Value.Date;
				req.BackupDateTo = dtpTo.Value.AddDays(1);
			}

			// Sizes are in KB: Small sets only an upper bound of 100, Medium sets 101 to 1024, and
			// Large sets only a lower bound of 1025. "Don't remember" leaves both bounds unset.
			if (rbSizeSmall.Checked)
				req.FileSizeInKbTo = 100;

			if (rbSizeMedium.Checked)
			{
				req.FileSizeInKbFrom = 101;
				req.FileSizeInKbTo = 1024;
			}

			if (rbSizeLarge.Checked)
			{
				req.FileSizeInKbFrom = 1025;
			}

			if (rbSizeSpecify.Checked)
			{
				// Index 0 is "At Least" and sets the lower bound. Any other index sets the upper
				// bound, and UpdateControls makes sure an index is chosen.
				if (cmbCriterion.SelectedIndex == 0)
				{
					req.FileSizeInKbFrom = Convert.ToInt32(nudSize.Value);
				}
				else
				{
					req.FileSizeInKbTo = Convert.ToInt32(nudSize.Value);
				}
			}

			if (rbSpecifyType.Checked)
				req.FileExtensions = ((FileTypeWrapper) cmbFileType.SelectedItem).FileExt;

			return req;
		}

		private void UpdateControls()
		{
			cmbCriterion.Enabled = rbSizeSpecify.Checked;
			nudSize.Enabled = rbSizeSpecify.Checked;
			// Without this default, SelectedIndex would stay -1 and BuildSearchRequest would fall
			// into the "At Most" branch.
			if (rbSizeSpecify.Checked && cmbCriterion.SelectedIndex == -1)
			{
				cmbCriterion.SelectedIndex = 0;
			}

			dtpFrom.Enabled = rbSpecifyDates.Checked;
			dtpTo.Enabled = rbSpecifyDates.Checked;
			cmbFileType.Enabled = rbSpecifyType.Checked;
		}

		private void RadioButton_CheckedChanged(object sender, EventArgs e)
		{
			UpdateControls();
		}

		/// <summary>
		/// Only the column tagged "Version" (Date Modified) opens the version editor; clicks on any
		/// other column are ignored.
		/// </summary>
		private void listViewSearchResults_SubItemClicked(object sender, SubItemEventArgs e)
		{
			ListViewItem lvi = e.ListViewItem;
			if ((string) sListViewSearchResults.Columns[e.SubItemIndex].Tag != "Version")
				return;

			Node node = (Node) lvi.Tag;

			comboVersions.Tag = lvi;
			comboVersions.Items.Clear();
			NodeVersion[] versions = node.Versions;
			comboVersions.Items.AddRange(versions);

			// The node's current version is preselected. If none of the listed versions equals it,
			// the first version is selected instead.
			for (int i = 0; i < versions.Length; i++)
			{
				if (versions[i].Equals(node.CurrentVersion))
				{
					comboVersions.SelectedIndex = i;
					comboVersions.SelectedItem = comboVersions.Items[i];
					break;
				}
			}

			if (comboVersions.SelectedIndex == -1)
			{
				comboVersions.SelectedIndex = 0;
				comboVersions.SelectedItem = comboVersions.Items[0];
			}

			// The hidden comboVersions control is placed over the clicked cell, and editDone
			// receives the result when editing ends.
			sListViewSearchResults.EditSubItem(e.SubItemIndex, e.ListViewItem, comboVersions, editDone);
		}

		private void editDone(SubItemEndEditingEventArgs obj)
		{
			// A cancelled edit leaves the node's CurrentVersion and the row text unchanged.
			if (obj.Cancel) return;
			ComboBox comboBox = (ComboBox) obj.EditingControl;
			ListViewItem item = obj.ListViewItem;
			Node node = (Node) item.Tag;
			// The cached ListViewItem is updated in place, using the sub-item names that
			// RetrieveVirtualItem assigns. This keeps the row in step with the new version while
			// it stays in the cache.
			node.CurrentVersion = (NodeVersion) comboBox.SelectedItem;
			item.SubItems["Size"].Text = node.CurrentVersion.SizeString();
			item.SubItems["Version"].Text = node.CurrentVersion.DateTime.ToString(Thread.CurrentThread.CurrentUICulture);
			item.SubItems["Type"].Text = FileInfoService.GetFileTypeByExtension(node.DotExtension);
		}

		#endregion

		/// <summary>
		/// The command is created on first use and the same instance is returned afterwards. Its
		/// can-execute check calls SelectedNodes, which also refreshes selectedNodes.
		/// </summary>
		public ICommand CmdRecover()
		{
			if (cmdRecover == null)
			{
				cmdRecover = new DelegateCommand(RecoverSelected, () => SelectedNodes().Count > 0);
				commands.Add(cmdRecover);
			}
			return cmdRecover;
		}

		public ICommand CmdDelete()
		{
			if (cmdDelete == null)
			{
				cmdDelete = new DelegateCommand(DeleteSelected, () => SelectedNodes().Count > 0);
				commands.Add(cmdDelete);
			}
			return cmdDelete;
		}

		private List<Node> SelectedNodes()
		{
			selectedNodes = new List<Node>();
			// Nodes are collected only while the list has focus; otherwise the result is empty, so
			// both commands report that they cannot run.
			if (sListViewSearchResults.Focused && sListViewSearchResults.SelectedIndices.Count > 0)
			{
				foreach (int i in sListViewSearchResults.SelectedIndices)
				{
					selectedNodes.Add(listViewNodes[i]);
				}
			}
			return selectedNodes;
		}

		private void RefreshCommands()
		{
			foreach (DelegateCommand cmd in commands)
			{
				cmd.InvokeRefreshRequried(EventArgs.Empty);
			}
		}

		private void listViewSearchResults_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
		{
			// Rows requested before the first search completes are left empty.
			if (listViewNodes == null)
				return;
			Node node = listViewNodes[e.ItemIndex];
			ListViewItem lvi;
			if (!listViewCache.TryGetValue(node, out lvi))
			{
				// The sub-items are added in the same order as the columns: Date Modified, Size,
				// Computer, Location, Type. Reordering either side would misalign the cells.
				lvi = new ListViewItem(node.Name, ImagesProvider.Instance.GetImageIndex(node)) {Tag = node};
				lvi.SubItems.Add(node.CurrentVersion.DateTime.ToString(Thread.CurrentThread.CurrentUICulture)).Name = "Version";
				lvi.SubItems.Add(node.CurrentVersion.SizeString()).Name = "Size";
				lvi.SubItems.Add(node.Root.Name).Name = "System";
				lvi.SubItems.Add(node.Parent.Path).Name = "Location";
				lvi.SubItems.Add(FileInfoService.GetFileTypeByExtension(node.DotExtension)).Name = "Type";
				listViewCache.Add(node, lvi);
			}
			e.Item = lvi;
		}

		private void listViewSearchResults_SortDirectionChange(object sender, SortDirectionChangeEventArgs e)
		{
			if (listViewNodes == null)
				return;

			// The clicked column's Tag chooses the property to sort by. The ascending and
			// descending comparers differ only in their argument order.
			string propName = sListViewSearchResults.Columns[e.Column].Tag.ToString();
			Comparison<Node> comparison = null;
			switch (propName)
			{
				case "Name":
					comparison = e.SortOrder == SortOrder.Ascending
					             	? delegate(Node f1, Node f2) { return f1.Name.CompareTo(f2.Name); }
					             	: delegate(Node f1, Node f2) { return f2.Name.CompareTo(f1.Name); };
					break;
				case "Size":
					comparison = e.SortOrder == SortOrder.Ascending
					             	? delegate(Node f1, Node f2)
					             	  	{
					             	  		// A node without a CurrentVersion counts as size 0, so
					             	  		// it sorts first in ascending order.
					             	  		ulong s1 = f1.CurrentVersion == null ? 0 : f1.CurrentVersion.Size;
					             	  		ulong s2 = f2.CurrentVersion == null ? 0 : f2.CurrentVersion.Size;
					             	  		return s1.CompareTo(s2);
					             	  	}
					             	: delegate(Node f1, Node f2)
					             	  	{
					             	  		ulong s1 = f1.CurrentVersion == null ? 0 : f1.CurrentVersion.Size;
					             	  		ulong s2 = f2.CurrentVersion == null ? 0 : f2.CurrentVersion.Size;
					             	  		return s2.CompareTo(s1);
					             	  	};
					break;
				case "Type":
					comparison = e.SortOrder == SortOrder.Ascending
					             	? delegate(Node f1, Node f2) { return f1.DotExtension.CompareTo(f2.DotExtension); }
					             	: delegate(Node f1, Node f2) { return f2.DotExtension.CompareTo(f1.DotExtension); };
					break;
				case "Version":
					comparison = e.SortOrder == SortOrder.Ascending
					             	? delegate(Node f1, Node f2)
					             	  	{
					             	  		// A missing CurrentVersion counts as
					             	  		// DateTime.MinValue, so undated nodes sort before all
					             	  		// dated ones in ascending order.
					             	  		DateTime d1 = f1.CurrentVersion == null ? DateTime.MinValue : f1.CurrentVersion.DateTime;
					             	  		DateTime d2 = f2.CurrentVersion == null ? DateTime.MinValue : f2.CurrentVersion.DateTime;
					             	  		return d1.CompareTo(d2);
					             	  	}
					             	: delegate(Node f1, Node f2)
					             	  	{
					             	  		DateTime d1 = f1.CurrentVersion == null ? DateTime.MinValue : f1.CurrentVersion.DateTime;
					             	  		DateTime d2 = f2.CurrentVersion == null ? DateTime.MinValue : f2.CurrentVersion.DateTime;
					             	  		return d2.CompareTo(d1);
					             	  	};
					break;
				case "Location":
					comparison = e.SortOrder == SortOrder.Ascending
					             	? delegate(Node f1, Node f2) { return f1.Path.CompareTo(f2.Path); }
					             	: delegate(Node f1, Node f2) { return f2.Path.CompareTo(f1.Path); };
					break;
				case "System":
					comparison = e.SortOrder == SortOrder.Ascending
					             	? delegate(Node f1, Node f2) { return f1.Root.Name.CompareTo(f2.Root.Name); }
					             	: delegate(Node f1, Node f2) { return f2.Root.Name.CompareTo(f1.Root.Name); };
					break;
			}

			// A Tag with no matching case leaves the order unchanged. After a sort, Refresh
			// redraws the rows from the cache, which is keyed by node.
			if (comparison != null)
			{
				listViewNodes.Sort(comparison);
				sListViewSearchResults.Refresh();
			}
		}

		private void listViewSearchResults_KeyDown(object sender, KeyEventArgs e)
		{
			// Pressing Enter behaves like a double-click and recovers the selection.
			if (e.KeyData == Keys.Enter)
				listViewSearchResults_DoubleClick(sender, e);
		}

		private void listViewSearchResults_DoubleClick(object sender, EventArgs e)
		{
			// With no selection, the double-click is ignored and no recovery dialog opens.
			if (sListViewSearchResults.SelectedIndices.Count == 0)
				return;

			RecoverSelected();
		}

		#region Component Designer generated code

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Disposing components also disposes the context menu, which was created with this
			// container.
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
			this.components = new System.ComponentModel.Container();
			this.sListViewSearchResults = new DorbeVex.Client.Library.UI.Controls.SListView();
			this.colName = new System.Windows.Forms.ColumnHeader();
			this.colDate = new DorbeVex.Client.Library.UI.Controls.SColumnHeader();
			this.colSize = new System.Windows.Forms.ColumnHeader();
			this.colMachine = new System.Windows.Forms.ColumnHeader();
			this.colLocation = new System.Windows.Forms.ColumnHeader();
			this.colType = new System.Windows.Forms.ColumnHeader();
			this.ctxMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.ctxMenu_recover = new System.Windows.Forms.ToolStripMenuItem();
			this.ctxMenu_delete = new System.Windows.Forms.ToolStripMenuItem();
			this.panelSearchParams = new DorbeVex.Client.Library.UI.Controls.SPanel();
			this.btnSearch = new DorbeVex.Client.Library.UI.Controls.ColorButton();
			this.panelExpandosContainer = new DorbeVex.Client.Library.UI.Controls.SPanel();
			this.sExpandoType = new DorbeVex.Client.Library.UI.Controls.SExpando();
			this.rbDontRememberType = new System.Windows.Forms.RadioButton();
			this.cmbFileType = new DorbeVex.Client.Library.UI.Controls.SilentComboBox();
			this.rbSpecifyType = new System.Windows.Forms.RadioButton();
			this.pnlExpandoSpace1 = new System.Windows.Forms.Panel();
			this.sExpandoWhat = new DorbeVex.Client.Library.UI.Controls.SExpando();
			this.nudSize = new System.Windows.Forms.NumericUpDown();
			this.rbSizeSpecify = new System.Windows.Forms.RadioButton();
			this.rbSizeLarge = new System.Windows.Forms.RadioButton();
			this.rbSizeMedium = new System.Windows.Forms.RadioButton();
			this.rbSizeSmall = new System.Windows.Forms.RadioButton();
			this.rbDontRememberSize = new System.Windows.Forms.RadioButton();
			this.cmbCriterion = new DorbeVex.Client.Library.UI.Controls.SilentComboBox();
			this.pnlExpandoSpace2 = new System.Windows.Forms.Panel();
			this.sExpandoWhen = new DorbeVex.Client.Library.UI.Controls.SExpando();
			this.rbDontRememberWhen = new System.Windows.Forms.RadioButton();
			this.rbLastWeek = new System.Windows.Forms.RadioButton();
			this.rbPastMonth = new System.Windows.Forms.RadioButton();
			this.rbLastYear = new System.Windows.Forms.RadioButton();
			this.rbSpecifyDates = new System.Windows.Forms.RadioButton();
			this.dtpFrom = new System.Windows.Forms.DateTimePicker();
			this.dtpTo = new System.Windows.Forms.DateTimePicker();
			this.lbFrom = new System.Windows.Forms.Label();
			this.lbTo = new System.Windows.Forms.Label();
			this.txtFileNamePart = new DorbeVex.Client.Library.UI.Controls.SilentTextBox();
			this.lbFilenamePart = new System.Windows.Forms.Label();
			this.lbTitle = new System.Windows.Forms.Label();
			this.splitterSearch = new System.Windows.Forms.Splitter();
			this.comboVersions = new System.Windows.Forms.ComboBox();
			this.ctxMenu.SuspendLayout();
			this.panelSearchParams.SuspendLayout();
			this.panelExpandosContainer.SuspendLayout();
			this.sExpandoType.SuspendLayout();
			this.sExpandoWhat.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudSize)).BeginInit();
			this.sExpandoWhen.SuspendLayout();
			this.SuspendLayout();
			// 
			// sListViewSearchResults
			// 
			this.sListViewSearchResults.Alignment = System.Windows.Forms.ListViewAlignment.SnapToGrid;
			this.sListViewSearchResults.AllowDrop = true;
			this.sListViewSearchResults.BackColor = System.Drawing.SystemColors.Window;
			this.sListViewSearchResults.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colName,
            this.colDate,
            this.colSize,
            this.colMachine,
            this.colLocation,
            this.colType});
			this.sListViewSearchResults.ContextMenuStrip = this.ctxMenu;
			this.sListViewSearchResults.Dock = System.Windows.Forms.DockStyle.Fill;
			this.sListViewSearchResults.FullRowSelect = true;
			this.sListViewSearchResults.HideSelection = false;
			this.sListViewSearchResults.Location = new System.Drawing.Point(261, 0);
			this.sListViewSearchResults.Name = "sListViewSearchResults";
			this.sListViewSearchResults.OwnerDraw = true;
			this.sListViewSearchResults.Size = new System.Drawing.Size(621, 734);
			this.sListViewSearchResults.TabIndex = 11;
			this.sListViewSearchResults.UseCompatibleStateImageBehavior = false;
			this.sListViewSearchResults.View = System.Windows.Forms.View.Details;
			this.sListViewSearchResults.VirtualMode = true;
			this.sListViewSearchResults.SubItemClicked += new System.EventHandler<DorbeVex.Client.Library.UI.Controls.SubItemEventArgs>(this.listViewSearchResults_SubItemClicked);
			this.sListViewSearchResults.SortDirectionChange += new System.EventHandler<DorbeVex.Client.Library.UI.Controls.SortDirectionChangeEventArgs>(this.listViewSearchResults_SortDirectionChange);
			this.sListViewSearchResults.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.listViewSearchResults_RetrieveVirtualItem);
			this.sListViewSearchResults.DoubleClick += new System.EventHandler(this.listViewSearchResults_DoubleClick);
			this.sListViewSearchResults.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewSearchResults_KeyDown);
			// 
			// colName
			// 
			this.colName.Tag = "Name";
			this.colName.Text = "Name";
			this.colName.Width = 200;
			// 
			// colDate
			// 
			this.colDate.DrawTriangle = true;
			this.colDate.Tag = "Version";
			this.colDate.Text = "Date Modified";
			this.colDate.Width = 143;
			// 
			// colSize
			// 
			this.colSize.Tag = "Size";
			this.colSize.Text = "Size";
			this.colSize.Width = 76;
			// 
			// colMachine
			// 
			this.colMachine.Tag = "System";
			this.colMachine.Text = "Computer";
			this.colMachine.Width = 93;
			// 
			// colLocation
			// 
			this.colLocation.Tag = "Location";
			this.colLocation.Text = "Location";
			this.colLocation.Width = 318;
			// 
			// colType
			// 
			this.colType.Tag = "Type";
			this.colType.Text = "Type";
			this.colType.Width = 142;
			// 
			// ctxMenu
			// 
			this.ctxMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ctxMenu_recover,
            this.ctxMenu_delete});
			this.ctxMenu.Name = "ctxMenu";
			this.ctxMenu.Size = new System.Drawing.Size(117, 48);
			this.ctxMenu.Opening += new System.ComponentModel.CancelEventHandler(this.ctxMenu_Opening);
			// 
			// ctxMenu_recover
			// 
			this.ctxMenu_recover.Name = "ctxMenu_recover";
			this.ctxMenu_recover.Size = new System.Drawing.Size(116, 22);
			this.ctxMenu_recover.Text = "&Recover";
			this.ctxMenu_recover.Click += new System.EventHandler(this.ctxMenu_recover_Click);
			// 
			// ctxMenu_delete
			// 
			this.ctxMenu_delete.Name = "ctxMenu_delete";
			this.ctxMenu_delete.Size = new System.Drawing.Size(116, 22);
			this.ctxMenu_delete.Text = "&Delete";
			this.ctxMenu_delete.Click += new System.EventHandler(this.ctxMenu_delete_Click);
			// 
			// panelSearchParams
			// 
			this.panelSearchParams.AutoScroll = true;
			this.panelSearchParams.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(58)))), ((int)(((byte)(110)))), ((int)(((byte)(165)))));
			this.panelSearchParams.Blended = false;
			this.panelSearchParams.BorderColor = System.Drawing.Color.DarkGray;
			this.panelSearchParams.Controls.Add(this.btnSearch);
			this.panelSearchParams.Controls.Add(this.panelExpandosContainer);
			this.panelSearchParams.Controls.Add(this.txtFileNamePart);
			this.panelSearchParams.Controls.Add(this.lbFilenamePart);
			this.panelSearchParams.Controls.Add(this.lbTitle);
			this.panelSearchParams.Dock = System.Windows.Forms.DockStyle.Left;
			this.panelSearchParams.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.panelSearchParams.GradientColor = System.Drawing.SystemColors.Control;
			this.panelSearchParams.Location = new System.Drawing.Point(0, 0);
			this.panelSearchParams.Name = "panelSearchParams";
			this.panelSearchParams.Size = new System.Drawing.Size(258, 734);
			this.panelSearchParams.TabIndex = 12;
			// 
			// btnSearch
			// 
			this.btnSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSearch.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.btnSearch.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.btnSearch.Location = new System.Drawing.Point(196, 64);
			this.btnSearch.Name = "btnSearch";
			this.btnSearch.Size = new System.Drawing.Size(56, 24);
			this.btnSearch.TabIndex = 19;
			this.btnSearch.Text = "&Search";
			this.btnSearch.UseVisualStyleBackColor = true;
			this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
			// 
			// panelExpandosContainer
			// 
			this.panelExpandosContainer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.panelExpandosContainer.AutoSize = true;
			this.panelExpandosContainer.BackColor = System.Drawing.Color.Transparent;
			this.panelExpandosContainer.Blended = false;
			this.panelExpandosContainer.BorderColor = System.Drawing.Color.DarkGray;
			this.panelExpandosContainer.Controls.Add(this.sExpandoType);
			this.panelExpandosContainer.Controls.Add(this.pnlExpandoSpace1);
			this.panelExpandosContainer.Controls.Add(this.sExpandoWhat);
			this.panelExpandosContainer.Controls.Add(this.pnlExpandoSpace2);
			this.panelExpandosContainer.Controls.Add(this.sExpandoWhen);
			this.panelExpandosContainer.DrawBorder = false;
			this.panelExpandosContainer.GradientColor = System.Drawing.Color.Transparent;
			this.panelExpandosContainer.Location = new System.Drawing.Point(9, 94);
			this.panelExpandosContainer.Name = "panelExpandosContainer";
			this.panelExpandosContainer.Size = new System.Drawing.Size(243, 518);
			this.panelExpandosContainer.TabIndex = 7;
			// 
			// sExpandoType
			// 
			this.sExpandoType.BackColor = System.Drawing.Color.Transparent;
			this.sExpandoType.Controls.Add(this.rbDontRememberType);
			this.sExpandoType.Controls.Add(this.cmbFileType);
			this.sExpandoType.Controls.Add(this.rbSpecifyType);
			this.sExpandoType.CornerRadius = 6;
			this.sExpandoType.Dock = System.Windows.Forms.DockStyle.Top;
			this.sExpandoType.Expanded = true;
			this.sExpandoType.ExpandOnClick = true;
			this.sExpandoType.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
			this.sExpandoType.GradientColor = System.Drawing.Color.White;
			this.sExpandoType.HeaderColor = System.Drawing.Color.LightGray;
			this.sExpandoType.HeaderColorHover = System.Drawing.Color.SteelBlue;
			this.sExpandoType.HeaderHeight = 24;
			this.sExpandoType.HeaderText = "What type is it?";
			this.sExpandoType.Location = new System.Drawing.Point(0, 384);
			this.sExpandoType.Name = "sExpandoType";
			this.sExpandoType.RoundCorners = DorbeVex.Client.Library.UI.Controls.Corners.All;
			this.sExpandoType.Size = new System.Drawing.Size(243, 126);
			this.sExpandoType.TabIndex = 21;
			// 
			// rbDontRememberType
			// 
			this.rbDontRememberType.AutoSize = true;
			this.rbDontRememberType.Checked = true;
			this.rbDontRememberType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.rbDontRememberType.ForeColor = System.Drawing.SystemColors.ControlText;
			this.rbDontRememberType.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.rbDontRememberType.Location = new System.Drawing.Point(23, 38);
			this.rbDontRememberType.Name = "rbDontRememberType";
			this.rbDontRememberType.Size = new System.Drawing.Size(99, 17);
			this.rbDontRememberType.TabIndex = 13;
			this.rbDontRememberType.TabStop = true;
			this.rbDontRememberType.Text = "Don\'t remember";
			this.rbDontRememberType.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// cmbFileType
			// 
			this.cmbFileType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.cmbFileType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbFileType.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.cmbFileType.ItemHeight = 13;
			this.cmbFileType.Location = new System.Drawing.Point(23, 85);
			this.cmbFileType.MaxDropDownItems = 15;
			this.cmbFileType.Name = "cmbFileType";
			this.cmbFileType.Size = new System.Drawing.Size(204, 21);
			this.cmbFileType.TabIndex = 14;
			// 
			// rbSpecifyType
			// 
			this.rbSpecifyType.AutoSize = true;
			this.rbSpecifyType.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.rbSpecifyType.ForeColor = System.Drawing.SystemColors.ControlText;
			this.rbSpecifyType.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.rbSpecifyType.Location = new System.Drawing.Point(23, 61);
			this.rbSpecifyType.Name = "rbSpecifyType";
			this.rbSpecifyType.Size = new System.Drawing.Size(85, 17);
			this.rbSpecifyType.TabIndex = 15;
			this.rbSpecifyType.Text = "Specify type";
			this.rbSpecifyType.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// pnlExpandoSpace1
			// 
			this.pnlExpandoSpace1.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlExpandoSpace1.Location = new System.Drawing.Point(0, 378);
			this.pnlExpandoSpace1.Name = "pnlExpandoSpace1";
			this.pnlExpandoSpace1.Size = new System.Drawing.Size(243, 6);
			this.pnlExpandoSpace1.TabIndex = 9;
			// 
			// sExpandoWhat
			// 
			this.sExpandoWhat.BackColor = System.Drawing.Color.Transparent;
			this.sExpandoWhat.Controls.Add(this.nudSize);
			this.sExpandoWhat.Controls.Add(this.rbSizeSpecify);
			this.sExpandoWhat.Controls.Add(this.rbSizeLarge);
			this.sExpandoWhat.Controls.Add(this.rbSizeMedium);
			this.sExpandoWhat.Controls.Add(this.rbSizeSmall);
			this.sExpandoWhat.Controls.Add(this.rbDontRememberSize);
			this.sExpandoWhat.Controls.Add(this.cmbCriterion);
			this.sExpandoWhat.CornerRadius = 6;
			this.sExpandoWhat.Dock = System.Windows.Forms.DockStyle.Top;
			this.sExpandoWhat.Expanded = true;
			this.sExpandoWhat.ExpandOnClick = true;
			this.sExpandoWhat.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
			this.sExpandoWhat.GradientColor = System.Drawing.Color.White;
			this.sExpandoWhat.HeaderColor = System.Drawing.Color.LightGray;
			this.sExpandoWhat.HeaderColorHover = System.Drawing.Color.SteelBlue;
			this.sExpandoWhat.HeaderHeight = 24;
			this.sExpandoWhat.HeaderText = "What size is it?";
			this.sExpandoWhat.Location = new System.Drawing.Point(0, 202);
			this.sExpandoWhat.Name = "sExpandoWhat";
			this.sExpandoWhat.RoundCorners = DorbeVex.Client.Library.UI.Controls.Corners.All;
			this.sExpandoWhat.Size = new System.Drawing.Size(243, 176);
			this.sExpandoWhat.TabIndex = 9;
			// 
			// nudSize
			// 
			this.nudSize.Enabled = false;
			this.nudSize.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.nudSize.Location = new System.Drawing.Point(140, 137);
			this.nudSize.Maximum = new decimal(new int[] {
            1000000000,
            0,
            0,
            0});
			this.nudSize.Name = "nudSize";
			this.nudSize.Size = new System.Drawing.Size(66, 21);
			this.nudSize.TabIndex = 20;
			this.nudSize.ThousandsSeparator = true;
			this.nudSize.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// rbSizeSpecify
			// 
			this.rbSizeSpecify.AutoSize = true;
			this.rbSizeSpecify.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.rbSizeSpecify.ForeColor = System.Drawing.SystemColors.ControlText;
			this.rbSizeSpecify.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.rbSizeSpecify.Location = new System.Drawing.Point(23, 117);
			this.rbSizeSpecify.Name = "rbSizeSpecify";
			this.rbSizeSpecify.Size = new System.Drawing.Size(115, 17);
			this.rbSizeSpecify.TabIndex = 18;
			this.rbSizeSpecify.Text = "Specify size (in KB)";
			this.rbSizeSpecify.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// rbSizeLarge
			// 
			this.rbSizeLarge.AutoSize = true;
			this.rbSizeLarge.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.rbSizeLarge.ForeColor = System.Drawing.SystemColors.ControlText;
			this.rbSizeLarge.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.rbSizeLarge.Location = new System.Drawing.Point(23, 97);
			this.rbSizeLarge.Name = "rbSizeLarge";
			this.rbSizeLarge.Size = new System.Drawing.Size(138, 17);
			this.rbSizeLarge.TabIndex = 17;
			this.rbSizeLarge.Text = "Large (more than 1 MB)";
			this.rbSizeLarge.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// rbSizeMedium
			// 
			this.rbSizeMedium.AutoSize = true;
			this.rbSizeMedium.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.rbSizeMedium.ForeColor = System.Drawing.SystemColors.ControlText;
			this.rbSizeMedium.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.rbSizeMedium.Location = new System.Drawing.Point(23, 77);
			this.rbSizeMedium.Name = "rbSizeMedium";
			this.rbSizeMedium.Size = new System.Drawing.Size(138, 17);
			this.rbSizeMedium.TabIndex = 16;
			this.rbSizeMedium.Text = "Medium (less than 1MB)";
			this.rbSizeMedium.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// rbSizeSmall
			// 
			this.rbSizeSmall.AutoSize = true;
			this.rbSizeSmall.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.rbSizeSmall.ForeColor = System.Drawing.SystemColors.ControlText;
			this.rbSizeSmall.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.rbSizeSmall.Location = new System.Drawing.Point(23, 57);
			this.rbSizeSmall.Name = "rbSizeSmall";
			this.rbSizeSmall.Size = new System.Drawing.Size(139, 17);
			this.rbSizeSmall.TabIndex = 15;
			this.rbSizeSmall.Text = "Small (less than 100 KB)";
			this.rbSizeSmall.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// rbDontRememberSize
			// 
			this.rbDontRememberSize.AutoSize = true;
			this.rbDontRememberSize.Checked = true;
			this.rbDontRememberSize.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.rbDontRememberSize.ForeColor = System.Drawing.SystemColors.ControlText;
			this.rbDontRememberSize.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.rbDontRememberSize.Location = new System.Drawing.Point(23, 37);
			this.rbDontRememberSize.Name = "rbDontRememberSize";
			this.rbDontRememberSize.Size = new System.Drawing.Size(99, 17);
			this.rbDontRememberSize.TabIndex = 14;
			this.rbDontRememberSize.TabStop = true;
			this.rbDontRememberSize.Text = "Don\'t remember";
			this.rbDontRememberSize.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// cmbCriterion
			// 
			this.cmbCriterion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbCriterion.Enabled = false;
			this.cmbCriterion.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.cmbCriterion.ItemHeight = 13;
			this.cmbCriterion.Items.AddRange(new object[] {
            "At Least",
            "At Most"});
			this.cmbCriterion.Location = new System.Drawing.Point(54, 137);
			this.cmbCriterion.Name = "cmbCriterion";
			this.cmbCriterion.Size = new System.Drawing.Size(84, 21);
			this.cmbCriterion.TabIndex = 19;
			// 
			// pnlExpandoSpace2
			// 
			this.pnlExpandoSpace2.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlExpandoSpace2.Location = new System.Drawing.Point(0, 196);
			this.pnlExpandoSpace2.Name = "pnlExpandoSpace2";
			this.pnlExpandoSpace2.Size = new System.Drawing.Size(243, 6);
			this.pnlExpandoSpace2.TabIndex = 11;
			// 
			// sExpandoWhen
			// 
			this.sExpandoWhen.BackColor = System.Drawing.Color.Transparent;
			this.sExpandoWhen.Controls.Add(this.rbDontRememberWhen);
			this.sExpandoWhen.Controls.Add(this.rbLastWeek);
			this.sExpandoWhen.Controls.Add(this.rbPastMonth);
			this.sExpandoWhen.Controls.Add(this.rbLastYear);
			this.sExpandoWhen.Controls.Add(this.rbSpecifyDates);
			this.sExpandoWhen.Controls.Add(this.dtpFrom);
			this.sExpandoWhen.Controls.Add(this.dtpTo);
			this.sExpandoWhen.Controls.Add(this.lbFrom);
			this.sExpandoWhen.Controls.Add(this.lbTo);
			this.sExpandoWhen.CornerRadius = 6;
			this.sExpandoWhen.Dock = System.Windows.Forms.DockStyle.Top;
			this.sExpandoWhen.Expanded = true;
			this.sExpandoWhen.ExpandOnClick = true;
			this.sExpandoWhen.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
			this.sExpandoWhen.GradientColor = System.Drawing.Color.White;
			this.sExpandoWhen.HeaderColor = System.Drawing.Color.LightGray;
			this.sExpandoWhen.HeaderColorHover = System.Drawing.Color.SteelBlue;
			this.sExpandoWhen.HeaderHeight = 24;
			this.sExpandoWhen.HeaderText = "When was it protected?";
			this.sExpandoWhen.Location = new System.Drawing.Point(0, 0);
			this.sExpandoWhen.Name = "sExpandoWhen";
			this.sExpandoWhen.RoundCorners = DorbeVex.Client.Library.UI.Controls.Corners.All;
			this.sExpandoWhen.Size = new System.Drawing.Size(243, 196);
			this.sExpandoWhen.TabIndex = 8;
			// 
			// rbDontRememberWhen
			// 
			this.rbDontRememberWhen.AutoSize = true;
			this.rbDontRememberWhen.Checked = true;
			this.rbDontRememberWhen.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.rbDontRememberWhen.ForeColor = System.Drawing.SystemColors.ControlText;
			this.rbDontRememberWhen.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.rbDontRememberWhen.Location = new System.Drawing.Point(23, 40);
			this.rbDontRememberWhen.Name = "rbDontRememberWhen";
			this.rbDontRememberWhen.Size = new System.Drawing.Size(99, 17);
			this.rbDontRememberWhen.TabIndex = 29;
			this.rbDontRememberWhen.TabStop = true;
			this.rbDontRememberWhen.Text = "Don\'t remember";
			this.rbDontRememberWhen.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// rbLastWeek
			// 
			this.rbLastWeek.AutoSize = true;
			this.rbLastWeek.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.rbLastWeek.ForeColor = System.Drawing.SystemColors.ControlText;
			this.rbLastWeek.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.rbLastWeek.Location = new System.Drawing.Point(23, 60);
			this.rbLastWeek.Name = "rbLastWeek";
			this.rbLastWeek.Size = new System.Drawing.Size(103, 17);
			this.rbLastWeek.TabIndex = 30;
			this.rbLastWeek.Text = "Within last week";
			this.rbLastWeek.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// rbPastMonth
			// 
			this.rbPastMonth.AutoSize = true;
			this.rbPastMonth.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.rbPastMonth.ForeColor = System.Drawing.SystemColors.ControlText;
			this.rbPastMonth.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.rbPastMonth.Location = new System.Drawing.Point(23, 80);
			this.rbPastMonth.Name = "rbPastMonth";
			this.rbPastMonth.Size = new System.Drawing.Size(79, 17);
			this.rbPastMonth.TabIndex = 31;
			this.rbPastMonth.Text = "Past month";
			this.rbPastMonth.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// rbLastYear
			// 
			this.rbLastYear.AutoSize = true;
			this.rbLastYear.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.rbLastYear.ForeColor = System.Drawing.SystemColors.ControlText;
			this.rbLastYear.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.rbLastYear.Location = new System.Drawing.Point(23, 100);
			this.rbLastYear.Name = "rbLastYear";
			this.rbLastYear.Size = new System.Drawing.Size(100, 17);
			this.rbLastYear.TabIndex = 32;
			this.rbLastYear.Text = "Within last year";
			this.rbLastYear.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// rbSpecifyDates
			// 
			this.rbSpecifyDates.AutoSize = true;
			this.rbSpecifyDates.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.rbSpecifyDates.ForeColor = System.Drawing.SystemColors.ControlText;
			this.rbSpecifyDates.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.rbSpecifyDates.Location = new System.Drawing.Point(23, 120);
			this.rbSpecifyDates.Name = "rbSpecifyDates";
			this.rbSpecifyDates.Size = new System.Drawing.Size(91, 17);
			this.rbSpecifyDates.TabIndex = 33;
			this.rbSpecifyDates.Text = "Specify Dates";
			this.rbSpecifyDates.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// dtpFrom
			// 
			this.dtpFrom.Enabled = false;
			this.dtpFrom.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.dtpFrom.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dtpFrom.Location = new System.Drawing.Point(111, 138);
			this.dtpFrom.Name = "dtpFrom";
			this.dtpFrom.Size = new System.Drawing.Size(95, 21);
			this.dtpFrom.TabIndex = 28;
			// 
			// dtpTo
			// 
			this.dtpTo.Enabled = false;
			this.dtpTo.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.dtpTo.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dtpTo.Location = new System.Drawing.Point(111, 160);
			this.dtpTo.Name = "dtpTo";
			this.dtpTo.Size = new System.Drawing.Size(95, 21);
			this.dtpTo.TabIndex = 34;
			// 
			// lbFrom
			// 
			this.lbFrom.AutoSize = true;
			this.lbFrom.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.lbFrom.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lbFrom.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lbFrom.Location = new System.Drawing.Point(54, 144);
			this.lbFrom.Name = "lbFrom";
			this.lbFrom.Size = new System.Drawing.Size(35, 13);
			this.lbFrom.TabIndex = 35;
			this.lbFrom.Text = "From:";
			this.lbFrom.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lbTo
			// 
			this.lbTo.AutoSize = true;
			this.lbTo.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.lbTo.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lbTo.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lbTo.Location = new System.Drawing.Point(54, 164);
			this.lbTo.Name = "lbTo";
			this.lbTo.Size = new System.Drawing.Size(23, 13);
			this.lbTo.TabIndex = 36;
			this.lbTo.Text = "To:";
			this.lbTo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtFileNamePart
			// 
			this.txtFileNamePart.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtFileNamePart.Location = new System.Drawing.Point(9, 65);
			this.txtFileNamePart.MaxLength = 32;
			this.txtFileNamePart.Name = "txtFileNamePart";
			this.txtFileNamePart.Size = new System.Drawing.Size(181, 21);
			this.txtFileNamePart.TabIndex = 0;
			// 
			// lbFilenamePart
			// 
			this.lbFilenamePart.AutoSize = true;
			this.lbFilenamePart.BackColor = System.Drawing.Color.Transparent;
			this.lbFilenamePart.ForeColor = global::DorbeVex.Client.Library.Properties.Settings.Default.ColorBtnText;
			this.lbFilenamePart.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lbFilenamePart.Location = new System.Drawing.Point(6, 49);
			this.lbFilenamePart.Name = "lbFilenamePart";
			this.lbFilenamePart.Size = new System.Drawing.Size(132, 13);
			this.lbFilenamePart.TabIndex = 6;
			this.lbFilenamePart.Text = "All or part of the file name";
			this.lbFilenamePart.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lbTitle
			// 
			this.lbTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lbTitle.BackColor = System.Drawing.Color.Transparent;
			this.lbTitle.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
			this.lbTitle.ForeColor = global::DorbeVex.Client.Library.Properties.Settings.Default.ColorBtnText;
			this.lbTitle.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lbTitle.Location = new System.Drawing.Point(6, 11);
			this.lbTitle.Name = "lbTitle";
			this.lbTitle.Size = new System.Drawing.Size(246, 38);
			this.lbTitle.TabIndex = 5;
			this.lbTitle.Text = "Search by any or all of the criteria below";
			this.lbTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// splitterSearch
			// 
			this.splitterSearch.Location = new System.Drawing.Point(258, 0);
			this.splitterSearch.Name = "splitterSearch";
			this.splitterSearch.Size = new System.Drawing.Size(3, 734);
			this.splitterSearch.TabIndex = 13;
			this.splitterSearch.TabStop = false;
			// 
			// comboVersions
			// 
			this.comboVersions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboVersions.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.comboVersions.FormattingEnabled = true;
			this.comboVersions.Location = new System.Drawing.Point(443, 168);
			this.comboVersions.Name = "comboVersions";
			this.comboVersions.Size = new System.Drawing.Size(121, 21);
			this.comboVersions.TabIndex = 15;
			this.comboVersions.Visible = false;
			// 
			// RecoverySearchControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.sListViewSearchResults);
			this.Controls.Add(this.comboVersions);
			this.Controls.Add(this.splitterSearch);
			this.Controls.Add(this.panelSearchParams);
			this.Name = "RecoverySearchControl";
			this.Size = new System.Drawing.Size(882, 734);
			this.ctxMenu.ResumeLayout(false);
			this.panelSearchParams.ResumeLayout(false);
			this.panelSearchParams.PerformLayout();
			this.panelExpandosContainer.ResumeLayout(false);
			this.sExpandoType.ResumeLayout(false);
			this.sExpandoType.PerformLayout();
			this.sExpandoWhat.ResumeLayout(false);
			this.sExpandoWhat.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudSize)).EndInit();
			this.sExpandoWhen.ResumeLayout(false);
			this.sExpandoWhen.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion
	}
}

/*
 * Shows a backup archive as a folder tree beside a virtual list of the selected folder's contents,
 * or, in flat (search) mode, as one list of every file enumerated from the loaded roots, and lets
 * the user check, recover, delete and pick file versions. LoadTree fills the tree and builds
 * fileList, which SortFileListByColumn sorts and pairs with a fresh empty listCache of the same
 * length; the list view pulls rows lazily through ListVirtualItemsRetrieve, so fileList and
 * listCache are always replaced together. Check marks are stored on the DataUnit objects
 * themselves and mirrored into list state images and tree node states. Deletes run a processor on
 * a background thread behind a modal progress dialog, then prune the in-memory DataUnits, tree
 * nodes and the local backup branch, and raise ItemsDeleted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.AppServices;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.Repositories.Protect;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Backup.Enumerators;
using VALSAFEN.Client.Core.Engines.Backup.FileSystem;
using VALSAFEN.Client.Core.Engines.Backup.LocalBackup;
using VALSAFEN.Client.Core.Engines.Backup.LocalBackup.Impl;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Recovery;
using VALSAFEN.Client.Core.Engines.Recovery.Delete;
using VALSAFEN.Client.Core.Engines.Recovery.LocalBackup;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.SharedEverywhere;
using DorbeVex.Client.Library.Core.Recovery;
using DorbeVex.Client.Library.Properties;
using DorbeVex.Client.Library.UI.Controls;
using DorbeVex.Client.Library.UI.Tools;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.Client.Library.UI.UserControls
{
	/// <summary>
	/// Представляет компонент для работы с архивом файлов пользователя.
	/// </summary>
	public class RecoveryControl: VALSAFENUserControl
	{
		/// <summary>
		/// Column keys used to find column indices by name; they must match the keys passed to
		/// Columns.Add in the constructor.
		/// </summary>
		private const string ColumnName = "Name";
		private const string ColumnDateTime = "Date";
		private const string ColumnSize = "Size";
		private const string ColumnType = "Type";

		/// <summary>
		/// One slot per fileList entry, filled on first request from the list view; a null slot
		/// means that row has not been built yet. It is recreated empty on every sort so its
		/// indices stay aligned with fileList.
		/// </summary>
		ListViewItem[] listCache; //кэш для виртуального списка файлов/папок
		/// <summary>
		/// Either the direct children of the selected tree folder or, in flat mode, all files of
		/// the loaded roots; null when no folder is selected.
		/// </summary>
		List<DataUnit> fileList; //текущий список файлов/папок
		/// <summary>
		/// Starts at 0, which is the Name column because it is added first.
		/// </summary>
		int currentSortColumn;
		readonly DataUnitSorter sorter = new DataUnitSorter();
		/// <summary>
		/// Toggled on every header click whatever the column, so the first click gives descending
		/// order (true becomes false) and switching to another column also flips the direction.
		/// </summary>
		bool ascendSort = true;
		readonly int folderImageIndex;
		bool isFileListShown;
		bool isSearching;
		/// <summary>
		/// Totals are set only when the flat list is built and decremented as files leave it; in
		/// tree mode they keep their last values.
		/// </summary>
		private long totalFilesSize;
		private int totalFilesCount;
		/// <summary>
		/// Created once for the current account and shared by both delete processors.
		/// </summary>
		private readonly ILocalBackupManager localBackupManager;
		/// <summary>
		/// Result channel of the two delete methods: reset to false on entry and set to true only
		/// after the progress dialog closed without error and the in-memory pruning finished;
		/// callers read it right after the call.
		/// </summary>
		private bool lastDeleteSucceeded;

		#region Events

		public event EventHandler ItemsDeleted;
		public event EventHandler ItemsCheckStateChanged;

		private void OnItemsDeleted()
		{
			// Copying the delegate to a local before the null check means an unsubscribe between
			// the check and the call cannot make the call hit null.
			EventHandler handler = ItemsDeleted;

			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnItemsCheckStateChanged()
		{
			EventHandler handler = ItemsCheckStateChanged;

			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Re-raises tree check changes as this control's own ItemsCheckStateChanged event.
		/// </summary>
		private void treeViewFolders_OnItemCheckStateChanged(object sender, EventArgs e)
		{
			OnItemsCheckStateChanged();
		}
		#endregion

		#region Construct

		/// <summary>
		/// Инициализирует новый экземпляр компонента.
		/// </summary>
		public RecoveryControl()
		{
			InitializeComponent();

			// Checking a tree folder can change IsChecked of DataUnits whose rows are already
			// cached, so their state images are re-read.
			treeViewFolders.CheckStateChanged += node => RefreshListCacheCheckStates();
			viewRecovery.SmallImageList = ImagesProvider.Instance.ImagesSmall;
			// установим размер и индекс значка для папки
			folderImageIndex = ImagesProvider.Instance.GetFolderImageIndex(false);
			// добавим колонки в список
			viewRecovery.Columns.Add("Name", Resources.RecoveryControl_RecoveryControl_Name, 150);
			viewRecovery.Columns.Add("Date", Resources.RecoveryControl_RecoveryControl_Date, 150);
			viewRecovery.Columns.Add("Size", Resources.RecoveryControl_RecoveryControl_Size);
			viewRecovery.Columns.Add("Type", Resources.RecoveryControl_RecoveryControl_Type);

			// In virtual mode the list holds no items itself; the size stays 0 until a file list
			// is shown, and rows come from ListVirtualItemsRetrieve.
			viewRecovery.VirtualMode = true;
			viewRecovery.SetVirtualListSize(0);

			viewRecovery.RetrieveVirtualItem += ListVirtualItemsRetrieve;

			// In checkbox mode a single click within checkBoxOffset (16) pixels of the row's left
			// edge toggles its check; with Bounds.Left at 0, a click at X = 10 toggles, a click at
			// X = 20 only selects.
			viewRecovery.MouseClick += (ss, ee) =>
			{
				if (ShowCheckBoxes)
				{
					var list = (ListView)ss;
					var item = list.GetItemAt(ee.X, ee.Y);
					if (item != null && ee.X < item.Bounds.Left + checkBoxOffset)
					{
						ChangeCheckStateOnClick(list, item);
					}
				}
			};

		    // Besides the DoubleClick handler wired in InitializeComponent, a double click
		    // anywhere on a row toggles its check when checkboxes are on.
		    viewRecovery.MouseDoubleClick += OnViewItemMouseClick;
			
			// Owner drawing lets Date cells of multi-version files show a drop-down button;
			// headers and all other cells use default drawing.
			viewRecovery.OwnerDraw = true;
			viewRecovery.DrawColumnHeader += (o, e) => e.DrawDefault = true;
			viewRecovery.DrawSubItem += (o, e) =>
			{
				// For every column except DateTime, call the default draw method.
				if (e.ColumnIndex != viewRecovery.Columns[ColumnDateTime].Index)
				{
					e.DrawDefault = true;
					return;
				}
				// Only the DateTime subitems with more than 1 version will get custom drawing.
				var du = e.Item.Tag as DataUnit;

				// Folders, rows without a DataUnit tag and files with a single version have
				// nothing to choose, so they are drawn normally.
				if (du == null || du.VersionsCount < 2)
				{
					e.DrawDefault = true;
					return;
				}

				var itemText = e.SubItem.Text;

				Graphics g = e.Graphics;
				Rectangle r = e.Bounds;
				// The clip leaves the cell's left edge and bottom line out of the fill.
				g.SetClip(new Rectangle(r.X + 1, r.Y, r.Width - 1, r.Height - 1));

				if (e.Item.Selected)
				{
					g.FillRectangle(SystemBrushes.Highlight, r);
				}
				else
				{
					using (Brush bgBrush = new SolidBrush(viewRecovery.BackColor))
						g.FillRectangle(bgBrush, r);
				}

				// Draw the cell value with its default format.
				var versions = new Rectangle(r.Right - 16, r.Top, 16, 16);
				ControlPaint.DrawComboButton(g, versions, ButtonState.Normal);

				var bounds = new Rectangle(r.X + 4, r.Y, r.Width - 16 - 8, r.Height);
				TextRenderer.DrawText(e.Graphics,
					itemText,
					e.Item.Font,
					bounds,
					e.Item.Selected ? SystemColors.HighlightText : e.Item.ForeColor,
					TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.WordEllipsis | TextFormatFlags.NoPadding);
			};
			treeViewFolders.OnItemCheckStateChanged += treeViewFolders_OnItemCheckStateChanged;
			// The designer sets ThreeStateCheckBoxes to false, so this assignment passes the
			// setter's equality check and applies the state images and menu visibility; SearchMode
			// = false also shows the tree, panel and splitter.
			ShowCheckBoxes = true;
			SearchMode = false;

			localBackupManager = new LocalBackupManager(Global.Account);
		}

		/// <summary>
		/// Запускает процесс удаления выбранных файлов.
		/// </summary>
		private void DeleteSelectedRecoveryDataUnitsThreadStart(List<DataUnit> list, out List<DataUnit> removedDataUnits)
		{
			// Runs on the UI thread: the actual delete runs on a background thread while the modal
			// FrmDelete blocks here. The out list is assigned first so every early return leaves
			// it empty.
			removedDataUnits = new List<DataUnit>();
			lastDeleteSucceeded = false;
			Account account = Global.Account;
			// When the MFA check returns true, nothing is deleted and lastDeleteSucceeded stays
			// false.
			if( AccountExtensions.CheckMfaStateAndTerminate(account, true))
			{
				return;
			}
			var fileSystemProvider = new FileSystemProvider();
			// Each share of the account is connected, as guest when it has no credentials; a
			// failed connection is logged and skipped, so deletion goes on with the connections
			// that did open.
			IEnumerable<NetShare> shares = fileSystemProvider.GetSharesForAccount(Global.Account.Login, true);
			var connections = new NetworkConnectionSet();
			foreach (var nsh in shares)
			{
				try
				{
					NetworkConnection nc;
					if (nsh.Credo == null)
					{
						nc = NetworkConnection.NewGuest(nsh.RemoteName, nsh.LocalName);
					}
					else
					{
						nc = NetworkConnection.New(nsh.RemoteName, new NetworkCredential(nsh.Credo.Login, nsh.Credo.Password),
							nsh.LocalName);
					}
					connections.Add(nc);
				}
				catch (Exception e)
				{
					Log.Error(e, "NetworkConnection on {@networkShare} on DeleteSelectedFilesThreadStart() failed", nsh.RemoteName);
				}
			}

			var proc = new DeleteProcessor(Environment.MachineName, list.ToArray(), localBackupManager, connections, new ProtectRepository(DB.ProtectSync()));
			var f = new FrmDelete(proc) { Icon = ImageResource.ApplicationIcon };
			using (f)
			{
				// The worker thread starts before ShowDialog, which blocks until the dialog
				// closes, so the code after it sees the processor's final state.
				new Thread(proc.Delete) { IsBackground = true }.Start();
				f.ShowDialog(this);
				// On error the method returns before any in-memory pruning, leaving
				// lastDeleteSucceeded false and the out list empty.
				if (f.FinishedWithError)
				{
					return;
				}
			}

			// Only units whose top root is named after this machine are also present in the local
			// backup branch; files among them are removed from it, and the first unit is handled
			// again when it is a folder.
			DataUnit[] archivesToDelete = list.Where(c => c.RootRoot().Name == Environment.MachineName).ToArray();
			removedDataUnits = GetRootRecoveryLocalBackupDirMath(archivesToDelete);
			BackupRecoveryNotNext(archivesToDelete.FirstOrDefault());
			// Directories the processor emptied are deleted from the model first, then each
			// requested unit.
			foreach (DataUnit item in proc.DeletedEmptyDirectories)
			{
				item.Delete();
			}
			foreach (DataUnit item in list)
			{
				item.Delete();
			}
			lastDeleteSucceeded = true;
		}

		private void DeleteSelectedLocalBackupRecoveryDataUnitsThreadStart(IEnumerable<DataUnit> list)
		{
			lastDeleteSucceeded = false;
			var account = Global.Account;
			if (AccountExtensions.CheckMfaStateAndTerminate(account, true))
			{
				return;
			}
			// The copy is shared by the processor and the later pruning loop, so both see the same
			// units.
			var w = new List<DataUnit>(list);
			var proc = new LocalBackupDeleteProcessor(w, localBackupManager);
			var f = new FrmDelete(proc) { Icon = ImageResource.ApplicationIcon };
			using (f)
			{
				new Thread(proc.Delete) { IsBackground = true }.Start();
				f.ShowDialog(this);
				if (f.FinishedWithError)
				{
					return;
				}
			}

			foreach (DataUnit d in w)
			{
				d.Delete();
			}
			lastDeleteSucceeded = true;
		}
		#endregion

		/// <summary>
		/// Builds a row on first request and stores it; ItemIndex stays within fileList because the
		/// virtual size is always set to fileList.Count.
		/// </summary>
		private void ListVirtualItemsRetrieve(object sender, RetrieveVirtualItemEventArgs e)
		{
			ListViewItem item = listCache[e.ItemIndex];
			if (item == null)
			{
				item = CreateListViewItem(fileList[e.ItemIndex]);
				listCache[e.ItemIndex] = item;
			}

			e.Item = item;
		}

		/// <summary>
		/// Формирует плоский список файлов выбранных архивов и подсчитывает их количество и размер.
		/// </summary>
		/// <param name="dataUnits">Массив архивов с файлами.</param>
	    private void SortFileListByCountFilesAndTotalLength(DataUnit[] dataUnits)
		{
			// One enumerator collects over all roots, so count and size cover every root; sorting
			// then rebuilds the cache and sets the virtual size.
			var enumerator = new FilesEnumerator(null);
			foreach (var du in dataUnits)
			{
				du.Enumerate(enumerator);
			}
			totalFilesSize = enumerator.Size;
			totalFilesCount = enumerator.Count;
			fileList = enumerator.Files; 
			SortFileListByColumn(currentSortColumn);
		}

		private void ShowFileListForDataUnit(DataUnit dataUnit)
		{
			// With no folder selected, list, cache and virtual size are all cleared together.
			if (dataUnit == null)
			{
				fileList = null;
				listCache = null;
				viewRecovery.SetVirtualListSize(0);
				viewRecovery.Refresh();
				return;
			}

			// Only direct children are listed; subfolders appear as folder rows.
			fileList = dataUnit.Children(false).ToList();
			SortFileListByColumn(currentSortColumn);
		}

		private ListViewItem CreateListViewItem(DataUnit du)
		{
			// In flat mode rows from different folders are mixed, so the full path is shown
			// instead of the name.
			string name = IsFlatList ? du.Path() : du.Name;

			// Subitems follow column order Name, Date, Size, Type; folders leave Date and Type
			// empty.
			var lvi = new ListViewItem(name);
			if (du.IsContainer)
			{
				lvi.SubItems.Add(string.Empty);
				if (du is RecoveryDirectory || du is LocalBackupRecoveryDirectory)
				{
					var v = new ListViewItem.ListViewSubItem {Text = Resources.Calculating};
					// The task is created unstarted so both continuations are attached before it
					// runs; du.Size is computed off the UI thread, and the continuations run
					// through the UI synchronization context captured here, so they may touch the
					// subitem and repaint. Without a token only the success or the fault branch
					// runs, and Refresh is needed because changing a cached virtual row's text
					// does not repaint it.
					var dirCalculateTask = new Task<long>(() => du.Size);
					dirCalculateTask.ContinueWith(task =>
					{
						long totalSize = task.Result;

						v.Text = totalSize == 0 ? Resources.RecoveryControl_CreateListViewItem_Error : totalSize.ToSizeString();
						v.Text = totalSize.ToSizeString();
						viewRecovery.Refresh();
					}, CancellationToken.None,
					TaskContinuationOptions.OnlyOnRanToCompletion,
					TaskScheduler.FromCurrentSynchronizationContext());

					dirCalculateTask.ContinueWith(task =>
					{
						v.Text = Resources.RecoveryControl_CreateListViewItem_Error;
						viewRecovery.Refresh();
					}, CancellationToken.None,
					TaskContinuationOptions.OnlyOnFaulted,
					TaskScheduler.FromCurrentSynchronizationContext());

					dirCalculateTask.Start();

					lvi.SubItems.Add(v);
				}
				else
				{
					lvi.SubItems.Add(string.Empty);
				}
				lvi.SubItems.Add(string.Empty);
				lvi.ImageIndex = folderImageIndex;
			}
			else
			{
				// Files show their current version's date in invariant culture, its size, a type
				// description and an icon both chosen by extension.
				var dv = du.CurrentVersion;

				lvi.SubItems.Add(dv.DateTime.ToString(CultureInfo.InvariantCulture));
				lvi.SubItems.Add(dv.SizeString());
				lvi.SubItems.Add(FileInfoService.GetFileTypeDescriptionByExtension(du.Extension));
				lvi.ImageIndex = ImagesProvider.Instance.GetImageIndexSmall(du.Extension);
			}
			lvi.Tag = du;

			SetItemCheckState(lvi, du.IsChecked);
			return lvi;
		}

		/// <summary>
		/// Does nothing when checkboxes are off (no state image list). Otherwise true maps to image
		/// 2, false to 1 and null to 3 in the tree's check image list.
		/// </summary>
		private void SetItemCheckState(ListViewItem itemOfNoStateImages, bool? isChecked)
		{
			if (viewRecovery.StateImageList == null)
			{
				return; //not use state images
			}

			if (isChecked != null)
			{
                itemOfNoStateImages.StateImageIndex = isChecked == true ? 2 : 1;
            }
			else
			{
				itemOfNoStateImages.StateImageIndex = 3;
			}
		}

		/// <summary>
		/// Обновим дату и размер текущей версии элемента.
		/// </summary>
		/// <param name="lvi"></param>
		private void RefreshListSubItem(ListViewItem lvi)
		{
			// Subitems 1 and 2 are Date and Size by construction order in CreateListViewItem.
			var fu = lvi.Tag as DataUnit;
			if (fu == null)
			{
				return;
			}

			lvi.SubItems[1].Text = fu.CurrentVersion.DateTime.ToString(CultureInfo.InvariantCulture);
			lvi.SubItems[2].Text = fu.CurrentVersion.SizeString();
		}

		/// <summary>
		/// Удалить выделенные элементы
		/// </summary>
		private void buttonDelete_Click(object sender, EventArgs e)
		{
			DeleteSelectedListItems();
		}

		/// <summary>
		/// Keeps only files with a parent that belong to this machine, finds the first top-level
		/// tree node holding a LocalBackupRecoveryDirectory, and removes the files whose paths,
		/// relative to the first unit's top root, match inside that branch. Returns an empty list
		/// when no such file or branch exists.
		/// </summary>
		private List<DataUnit> GetRootRecoveryLocalBackupDirMath(IEnumerable<DataUnit> dataUnits)
		{
			DataUnit[] array = dataUnits
				.Where(x => x.Parent() != null)
				.Where(x => x.RootRoot().Name == Environment.MachineName && !x.IsContainer)
				.ToArray();

			if (!array.Any())
			{
				return new List<DataUnit>();
			}

			var root = treeViewFolders.Nodes
				.OfType<TreeNode>()
				.FirstOrDefault(x => RecoveryTreeView.GetDataUnit(x) is LocalBackupRecoveryDirectory);

			if (root == null)
			{
				return new List<DataUnit>();
			}
			DataUnit searchRoot = array.First().RootRoot();

			var selectedDataUnitPaths = array
				.Select(x => x.PathRelative(searchRoot));

			return RemovePathuFromLocalBackupDir(selectedDataUnitPaths, root);
		}

		/// <summary>
		/// Walks the branch depth first with an explicit stack and stops once every path is matched
		/// or the stack is empty. Paths compare case-insensitively and duplicates collapse in the
		/// set, so each path removes at most one unit. With isExit true folders are only descended
		/// into and never matched; with false a folder itself can match. The cast needs a node
		/// holding a LocalBackupRecoveryDirectory, which callers look up by that type.
		/// </summary>
		private static List<DataUnit> RemovePathuFromLocalBackupDir(IEnumerable<string> selectedDataUnitPaths, TreeNode treeNode, bool isExit = true)
		{
			var removedDataUnits = new List<DataUnit>();
			HashSet<string> pathHashSet = new HashSet<string>(selectedDataUnitPaths, StringComparer.OrdinalIgnoreCase);
			var localBackUpRecovery = (LocalBackupRecoveryDirectory) RecoveryTreeView.GetDataUnit(treeNode);
			var stackUnits = new Stack<DataUnit>(localBackUpRecovery.Children(false));

			while (stackUnits.Any() && pathHashSet.Any())
			{
				DataUnit du = stackUnits.Pop();
				if (du.IsContainer)
				{
					foreach (DataUnit child in du.Children(false))
					{
						stackUnits.Push(child);
					}
					if (isExit)
					{
						continue;
					}
				}

				string p = du.PathRelative(localBackUpRecovery);
				if (pathHashSet.Contains(p))
				{
					pathHashSet.Remove(p);
					DataUnit parent = du.Parent();
					if (parent != null)
					{
						removedDataUnits.Add(du);
						parent.Remove(du);
					}
				}
			}

			return removedDataUnits;
		}

		/// <summary>
		/// Mirrors the deletion of a folder from this machine into the local backup branch. Tree
		/// nodes of the branch are searched depth first, and the first whose path relative to the
		/// branch root equals the folder's path (ignoring case) is removed along with its DataUnit.
		/// If no node matches, the DataUnit walk runs with isExit false so folders can match.
		/// </summary>
		private void BackupRecoveryNotNext(DataUnit du)
		{
			if (du == null || du.Parent() == null || !du.IsContainer || du.RootRoot().Name != Environment.MachineName)
			{
				return;
			}

			var root = treeViewFolders.Nodes
				.OfType<TreeNode>()
				.FirstOrDefault(x => RecoveryTreeView.GetDataUnit(x) is LocalBackupRecoveryDirectory);

			if (root == null)
			{
				return;
			}

			DataUnit recoveryDataUnit = RecoveryTreeView.GetDataUnit(root);
			DataUnit searchRoot = du.RootRoot();
			string dataUnitPath = du.PathRelative(searchRoot);

			bool isRemoved = false;
			var stackNode = new Stack<TreeNode>();
			stackNode.Push(root);

			while (stackNode.Any())
			{
				TreeNode node = stackNode.Pop();
				DataUnit nodeDataUnit =  RecoveryTreeView.GetDataUnit(node);
				if (nodeDataUnit != null)
				{
					string nodeRelativePath = nodeDataUnit.PathRelative(recoveryDataUnit); 
					if (string.Compare(nodeRelativePath, dataUnitPath, StringComparison.OrdinalIgnoreCase) == 0)
					{
						node.Remove();
						DataUnit nodeUnit = nodeDataUnit.Parent();
						if (nodeUnit != null)
						{
							nodeUnit.Remove(nodeDataUnit);
						}
						isRemoved = true;
						break;
					}
				}
				foreach (TreeNode nodeChildren in node.Nodes)
				{
					stackNode.Push(nodeChildren);
				}
			}

			if (!isRemoved)
			{
				RemovePathuFromLocalBackupDir(new []{dataUnitPath}, root, false);
			}
		}

		/// <summary>
		/// The selection is split into local backup units and all others, and each group's success
		/// is tracked on its own, so only the groups that really got deleted leave the list.
		/// </summary>
		private void DeleteSelectedListItems()
		{
            if (viewRecovery.SelectedIndices.Count == 0)
		    {
		        return;
		    }
			if (!AskDelete())
			{
				return;
			}

			var gridLocalBackUp = GetSelected();

			var gridFilesRemove = new List<DataUnit>();
			var gridFilesRemoveFromLocalBackUp = new List<DataUnit>();
			foreach (DataUnit g in gridLocalBackUp)
			{
				if (g is LocalBackupRecoveryFile || g is LocalBackupRecoveryDirectory)
				{
					gridFilesRemove.Add(g);
				}
				else
				{
					gridFilesRemoveFromLocalBackUp.Add(g);
				}
			}

			// Both flags default to true so an empty group does not hold back the other.
			bool localDeleted = true;
			if (gridFilesRemove.Any())
			{
				DeleteSelectedLocalBackupRecoveryDataUnitsThreadStart(gridFilesRemove);
				localDeleted = lastDeleteSucceeded;
			}

			List<DataUnit> gridUnitsToRemove = null;
			bool recoveryDeleted = true;
			if (gridFilesRemoveFromLocalBackUp.Any())
			{
				DeleteSelectedRecoveryDataUnitsThreadStart(gridFilesRemoveFromLocalBackUp, out gridUnitsToRemove);
				recoveryDeleted = lastDeleteSucceeded;
			}

			// Selection is cleared before the list's indices change.
			viewRecovery.SelectedIndices.Clear();

			if (isFileListShown)
			{
				// In flat mode deleted units and mirrored local backup files leave fileList, and
				// totals drop only for units actually found; with 10 files of 1000 bytes, removing
				// one of 200 bytes leaves 9 and 800.
				foreach (DataUnit gridFile in (localDeleted ? gridFilesRemove : new List<DataUnit>()).Concat(recoveryDeleted ? gridFilesRemoveFromLocalBackUp : new List<DataUnit>()).Concat(gridUnitsToRemove ?? new List<DataUnit>()))
				{
					if (fileList.Remove(gridFile))
					{
						totalFilesCount--;
						totalFilesSize -= gridFile.Size;
					}
				}

				SortFileListByColumn(currentSortColumn);
			}
			else
			{
				// далее все удаленные объекты скрываются из гуя
				treeViewFolders.RefreshSelectedNodeToRoot();
				// In tree mode the list is rebuilt from whatever folder is selected after the tree
				// refresh.
				ShowFileListForDataUnit(treeViewFolders.SelectedDataUnit);
				treeViewFolders.RefreshNodeState(treeViewFolders.RootNodeOfSelectedNode);
			}
			OnItemsDeleted();
		}

		private List<DataUnit> GetSelected()
		{
			// Maps selected virtual indices to fileList, so it is valid only while fileList
			// matches the list's current rows.
			return viewRecovery.SelectedIndices.Cast<int>()
				.Select(c => fileList[c])
				.ToList();
		}

        private DataUnit GetSelectedSingle()
        {
            // Returns a unit only when exactly one row is selected.
            return viewRecovery.SelectedIndices.Count == 1
                ? fileList[viewRecovery.SelectedIndices[0]]
                : null;
        }

        /// <summary>
        /// Восстановить выбранную ветку дерева
        /// </summary>
        private void treeMenuItemRecover_Click(object sender, EventArgs e)
        {
            if (treeViewFolders.SelectedDataUnit == null)
            {
                return;
            }
            RecoverSpecialDataUnitThreadStart(new[] { treeViewFolders.SelectedDataUnit });
        }

		/// <summary>
		/// Удалить выбранный
		/// </summary>
		private void treeMenuItemDelete_Click(object sender, EventArgs e)
		{
            DeleteSelectedItemExchangeDataAddress();
		}

        /// <summary>
        /// Удаляет выбранную ветку дерева
        /// </summary>
        private void DeleteSelectedItemExchangeDataAddress()
        {
            if (treeViewFolders.SelectedDataUnit == null)
            {
                return;
            }
            if (!AskDelete())
            {
                return;
            }
            if (treeViewFolders.SelectedDataUnit is LocalBackupRecoveryDirectory)
            {
                DeleteSelectedLocalBackupRecoveryDataUnitsThreadStart(new List<DataUnit>{treeViewFolders.SelectedDataUnit});

                if (lastDeleteSucceeded)
                {
                    DeleteSelectedNodeThreadStart();
                }
            }
            else
            {
                List<DataUnit> gridUnitsToRemove;
                DeleteSelectedRecoveryDataUnitsThreadStart(new List<DataUnit> { treeViewFolders.SelectedDataUnit }, out gridUnitsToRemove);

                if (lastDeleteSucceeded)
                {
                    DeleteSelectedNodeThreadStart();
                }
            }
        }

		private void DeleteSelectedNodeThreadStart()
		{
            // --------- further all objects deleted from lists and folders
		    TreeNode parent = treeViewFolders.SelectedNode.Parent;
		    TreeNode rootNode = treeViewFolders.RootNodeOfSelectedNode;
                
            treeViewFolders.SelectedNode.Remove();

            ShowFileListForDataUnit(treeViewFolders.SelectedDataUnit);
            treeViewFolders.RefreshNodeState(rootNode);
        
            if (parent != null)
	        {
	            treeViewFolders.SelectedNode = parent;
                treeViewFolders.RefreshSelectedNodeToRoot();
            }
		    OnItemsDeleted();
		}

		public void RecoverSelected()
		{
            // Moving focus off the version combo lets the focus checks below treat the action as
            // coming from the list.
            if (comboBoxVersions.Focused)
            {
                viewRecovery.Focus();
            }
			// Which control has focus decides whether the tree folder or the list selection is
			// recovered.
			if (treeViewFolders.Focused && (treeViewFolders.SelectedDataUnit != null))
			{
				RecoverSpecialDataUnitThreadStart(new[] { treeViewFolders.SelectedDataUnit });
			}
			else if (viewRecovery.Focused && viewRecovery.SelectedIndices.Count > 0)
			{
				RecoverSpecialDataUnitThreadStart(GetSelected().ToArray());
			}
		}
		
		public void DeleteSelected()
		{
            if (comboBoxVersions.Focused)
            {
                viewRecovery.Focus();
            }
			if (treeViewFolders.Focused)
			{
				DeleteSelectedItemExchangeDataAddress();
			}
			else if (viewRecovery.Focused)
			{
				DeleteSelectedListItems();
			}
		}

        private bool AskDelete()
        {
            string message = Resources.MB_DeleteProgress_Question_Delete;
            // In search mode a selected folder gets a different question.
            if (SearchMode && treeViewFolders.SelectedDataUnit.IsContainer)
            {
                message = Resources.MB_DeleteProgress_Question_DeleteSearchedFolder;
            }
            return DialogResult.Yes == ElriVia.Show(this, message, ElriViaButtons.YesNo, MessageBoxIcon.Question);
        }

		#region Service

		/// <summary>
		/// Search mode always implies the flat list; IsFlatList can also be set on its own.
		/// </summary>
		public bool SearchMode
		{
			get { return isSearching; }
			set
			{
				isSearching = value;
				IsFlatList = value;
			}
		}

		/// <summary>
		/// Flat mode hides the tree panel and the splitter, leaving only the list.
		/// </summary>
		public bool IsFlatList
		{
			get { return isFileListShown; }
			set
			{
				isFileListShown = value;
                treeViewFolders.Visible = !isFileListShown;
                pnlService.Visible = !isFileListShown;
                m_split.Visible = !isFileListShown;
			}
		}

        /// <summary>
        /// The tree's ThreeStateCheckBoxes is the stored flag. Enabling shares the tree's check
        /// images with the list, hides both Recover items and shows Check all and Clear all;
        /// disabling does the reverse.
        /// </summary>
        [Browsable(false)]
		public bool ShowCheckBoxes
		{
			get { return treeViewFolders.ThreeStateCheckBoxes; }
			set
			{
                if (value == treeViewFolders.ThreeStateCheckBoxes)
                {
                    return;
                }
                if (value)
                {
			        viewRecovery.StateImageList = treeViewFolders.imageListChk;
                    treeViewFolders.ThreeStateCheckBoxes = true;
                    listMenuItemRecover.Visible = false;
                    treeMenuItemRecover.Visible = false;
                    listMenuCheckAll.Visible = true;
                    listMenuClearAll.Visible = true;
                }
                else
                {
                    viewRecovery.StateImageList = null;
                    treeViewFolders.ThreeStateCheckBoxes = false;
                    listMenuItemRecover.Visible = true;
                    treeMenuItemRecover.Visible = true;
                    listMenuCheckAll.Visible = false;
                    listMenuClearAll.Visible = false;
                }
			}
		}

		public long TotalFilesSize
		{
			get { return totalFilesSize; }
		}

		public int TotalFilesCount
		{
			get { return totalFilesCount; }
		}

		/// <summary>
		/// Width in pixels of the click zone at a row's left edge that toggles its check.
		/// </summary>
		private const int checkBoxOffset = 16;

	    private void OnViewItemMouseClick(object sender, MouseEventArgs e)
	    {
			if (ShowCheckBoxes)
			{
				var list = (ListView)sender;
				var item = list.GetItemAt(e.X, e.Y);
				if (item != null)
				{
					ChangeCheckStateOnClick(list, item);
				}
			}
	    }

		/// <summary>
		/// Sets an explicit value, unlike ChangeCheckStateOnClick, then refreshes the tree states
		/// and raises ItemsCheckStateChanged.
		/// </summary>
		private void SetCheckState(ListView list, ListViewItem item, bool isChecked)
		{
			var du = item.Tag as DataUnit;
			if (du != null)
			{
				du.IsChecked = isChecked;
				SetItemCheckState(item, du.IsChecked);
			}
			list.Invalidate(item.Bounds);
			treeViewFolders.RefreshNodeState(treeViewFolders.RootNodeOfSelectedNode);
			OnItemsCheckStateChanged();
		}

		/// <summary>
		/// Null becomes true, otherwise the value is inverted: false becomes true, true becomes
		/// false.
		/// </summary>
		private void ChangeCheckStateOnClick(ListView list, ListViewItem item)
		{
			var du = item.Tag as DataUnit;
			if (du != null)
			{
				if (du.IsChecked == null)
				{
					du.IsChecked = true;
				}
				else
				{
					du.IsChecked = !du.IsChecked;
				}
				SetItemCheckState(item, du.IsChecked);
			}
			list.Invalidate(item.Bounds);
			treeViewFolders.RefreshNodeState(treeViewFolders.RootNodeOfSelectedNode);
			OnItemsCheckStateChanged();
		}

		/// <summary>
		/// Загружает дерево архива и формирует список файлов.
		/// </summary>
		/// <param name="roots">Корневые элементы архива.</param>
        public void LoadTree(DataUnit[] roots)
		{
		    // The tree is filled first so SelectedDataUnit already refers to the new roots when
		    // the list is built.
		    if (roots == null)
		    {
		        throw new ArgumentNullException("roots");
		    }

			treeViewFolders.Fill(roots);

			if (isFileListShown)
			{
				SortFileListByCountFilesAndTotalLength(roots);
			}
			else
			{
				ShowFileListForDataUnit(treeViewFolders.SelectedDataUnit);
			}
		}

		/// <summary>
		/// Applies to the selected tree folder, then re-reads every cached row's flag; does nothing
		/// when checkboxes are off.
		/// </summary>
		private void SetCheckState(bool isChecked)
		{
			if (ShowCheckBoxes)
			{
				treeViewFolders.SelectedDataUnit.IsChecked = isChecked;
				treeViewFolders.RefreshNodeState(treeViewFolders.RootNodeOfSelectedNode);
				RefreshListCacheCheckStates();
			}
		}

		/// <summary>
		/// Only cached rows are updated; rows built later read the current flag anyway. The loop
		/// relies on listCache and fileList having the same length.
		/// </summary>
		private void RefreshListCacheCheckStates()
		{
			if (listCache == null)
			{
				return;
			}

			for (int i = 0; i < listCache.Length; i++)
			{
				var lvi = listCache[i];
				if (lvi != null)
				{
					var fu = fileList[i];
					SetItemCheckState(lvi, fu.IsChecked);
				}
			}

			viewRecovery.Refresh();
			
			OnItemsCheckStateChanged();
		}

		#endregion

		/// <summary>
		/// Выделить все элементы
		/// </summary>
		private void checkAllMenuItem_Click(object sender, EventArgs e)
		{
			if (treeViewFolders.SelectedNode == null)
			{
				return;
			}
			SetCheckState(true);
		}

		/// <summary>
		/// Убрать флажки у всех элементов
		/// </summary>
		private void clearAllmenuItem_Click(object sender, EventArgs e)
		{
			if (treeViewFolders.SelectedNode == null)
			{
				return;
			}
			SetCheckState(false);
		}

	    /// <summary>
	    /// Opens the version editor only over the Date cell of a file with two or more versions.
	    /// With no row under the cursor the index is -1, which never equals the Date index, so item
	    /// is not used.
	    /// </summary>
	    private void viewRecovery_MouseUp(object sender, MouseEventArgs e)
	    {           
            ListViewItem item;
		    int subItemIndex = GetListViewSubItemIndex(e.X, e.Y, out item);
            if (subItemIndex != viewRecovery.Columns[ColumnDateTime].Index)
            {
                return;
            }
		    DataUnit du = item.Tag as DataUnit;

            if (du == null || du.VersionsCount < 2)
            {
                return;
            }
            // set the item to be edited.
            editingListViewItem = item;

            // Add the supported versions to the combobox and set the selected index.
            comboBoxVersions.Items.Clear();
            foreach (DataUnitVersion version in du.Versions())
            {
                comboBoxVersions.Items.Add(version);
            }
            // Selects the version whose FileIDAndDeltaID matches the current one; FindIndex gives
            // -1 when none matches, leaving the combo without a selection.
            comboBoxVersions.SelectedIndex = Array.FindIndex(du.Versions(), dv => dv.FileIDAndDeltaID == du.CurrentVersion.FileIDAndDeltaID);

            viewRecovery.StartEditing(comboBoxVersions, item, subItemIndex);
	    }

		/// <summary>
		/// Adds column widths from the row's left edge in collection order; with widths 150, 150,
		/// 60, 60 and Left 0, x = 200 passes 150 and stops at 300, giving 1 (Date). Returns -1 with
		/// no row or past the last column.
		/// </summary>
		private int GetListViewSubItemIndex(int x, int y, out ListViewItem item)
	    {
            // Retrieve the item and subItem where the user clicked.
			item = viewRecovery.GetItemAt(x, y);

			if (item != null)
			{
				// Retrieve the bounds for the entire item.
				Rectangle bounds = item.GetBounds(ItemBoundsPortion.Entire);
				// Retrieve the bounds for the subItem.
				int subItemX = bounds.Left;

				// Iterate through the subItem rectangles until you find the one that
				// contains the X coordinate.
				foreach (ColumnHeader column in viewRecovery.Columns)
				{
					if (x < subItemX + column.Width)
					{
						return column.Index;
					}
					subItemX += column.Width;
				}
			}

            return -1;
	    }

	    /// <summary>
	    /// Fires on each combo change while editing, so the chosen version becomes current and the
	    /// row's Date and Size update at once.
	    /// </summary>
	    private void OnDataTimeColumnSelectedChanged(object sender, EventArgs e)
        {
            // Retrieve the selected version and assign it to the current
            // DataUnit, and update the DateTime subitem.
            DataUnit du = editingListViewItem.Tag as DataUnit;
            
            if (du == null)
            {
                return;
            }

            du.CurrentVersion = comboBoxVersions.SelectedItem as DataUnitVersion;

            viewRecovery.BeginUpdate();
            try
            {
                RefreshListSubItem(editingListViewItem);
            }
            finally
            {
                viewRecovery.EndUpdate();
            }
        }

	    /// <summary>
	    /// Applies the final choice and always ends the editing session by clearing
	    /// editingListViewItem.
	    /// </summary>
	    private void OnSubItemEndEditing(
            object sender, SubItemEndEditingEventArgs e)
        {
            // Retrieve the selected version, and assign it to the current
            // DataUnit. Update the DateTime subitem.
            DataUnit du = e.ListViewItem.Tag as DataUnit;

            if (du == null) { return; }

            du.CurrentVersion = comboBoxVersions.SelectedItem as DataUnitVersion;

            viewRecovery.BeginUpdate();
            try
            {
                RefreshListSubItem(e.ListViewItem);
            }
            finally
            {
                viewRecovery.EndUpdate();
                editingListViewItem = null;
            }
        }

		private void treeMenuItemDelete_Opening(object sender, CancelEventArgs e)
		{
			// Items are enabled only with a selection; Delete is hidden when DeleteEnabled is
			// false.
			treeMenuItemDelete.Enabled = treeViewFolders.SelectedDataUnit != null;
			treeMenuItemRecover.Enabled = treeViewFolders.SelectedDataUnit != null;
			treeMenuItemDelete.Visible = DeleteEnabled;

        }

		private void listMenuItemDelete_Opening(object sender, CancelEventArgs e)
		{
		    listMenuItemDelete.Enabled = viewRecovery.SelectedIndices.Count > 0;
			listMenuItemRecover.Enabled = viewRecovery.SelectedIndices.Count > 0;
			listMenuItemDelete.Visible = DeleteEnabled;
		}

		/// <summary>
		/// True unless the account has EndGuardEnabled and the user is not logged in as admin.
		/// </summary>
		public bool DeleteEnabled { get { return !Global.Account.EndGuardEnabled || Global.LoggedInAsAdmin; } }

		private void SortFileListByColumn(int column)
		{
            if (fileList == null)
            {
                return;
            }

			// Names are shown as paths in flat mode, so that mode sorts by path.
			if (column == viewRecovery.Columns[ColumnName].Index)
			{
				if (isFileListShown)
				{
					sorter.SortByPath(fileList, ascendSort);
				}
				else
				{
					sorter.SortByName(fileList, ascendSort);
				}
			}
			else if (column == viewRecovery.Columns[ColumnDateTime].Index)
			{
				sorter.SortByTime(fileList, ascendSort);
			}
			else if (column == viewRecovery.Columns[ColumnSize].Index)
			{
				sorter.SortBySize(fileList, ascendSort);
			}
			else if (column == viewRecovery.Columns[ColumnType].Index)
			{
				sorter.SortByExtension(fileList, ascendSort);
			}

			// создать виртуальный список элементов
			listCache = new ListViewItem[fileList.Count];

			viewRecovery.SetVirtualListSize(fileList.Count);
			viewRecovery.Refresh();
		}

		private void viewRecovery_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			ascendSort = !ascendSort;
			currentSortColumn = e.Column;

			// выполнить сортировку
			SortFileListByColumn(currentSortColumn);
		}

		private void viewRecovery_DoubleClick(object sender, EventArgs e)
		{
		    SelectItemDeleteRecovery();
		}

		private void treeViewFolders_AfterSelect(object sender, TreeViewEventArgs e)
		{
			ShowFileListForDataUnit(treeViewFolders.SelectedDataUnit);
		}

		private void viewRecovery_KeyPress(object sender, KeyPressEventArgs e)
		{
            // Space with mixed rows checks them all; otherwise each row toggles on its own. Rows
            // true and false both become true; true and true both become false.
            if (ShowCheckBoxes && e.KeyChar == ' ')
			{
				var list = (ListView)sender;
				bool hasSelectedChecked = false;
				bool isAllSelectedChecked = true;
				foreach (int index in list.SelectedIndices)
				{
					ListViewItem item = list.Items[index];
					var du = item.Tag as DataUnit;
					if (du != null)
					{
						if (du.IsChecked == true)
						{
							hasSelectedChecked = true;
						}
						if (du.IsChecked != true)
						{
							isAllSelectedChecked = false;
						}
					}
				}

				if (hasSelectedChecked && !isAllSelectedChecked)
				{
					foreach (int index in list.SelectedIndices)
					{
						ListViewItem item = list.Items[index];
						SetCheckState(list, item, true);
					}
				}
				else
				{
					foreach (int index in list.SelectedIndices)
					{
						ListViewItem item = list.Items[index];
						if (item != null)
						{
							ChangeCheckStateOnClick(list, item);
						}
					}
				}
			}
			if (e.KeyChar == (char)Keys.Enter)
			{
				SelectItemDeleteRecovery();
				return;
			}
			// Backspace goes up a level only in tree mode.
			if (e.KeyChar == (char)Keys.Back && !isFileListShown)
			{
				GoVerge();
			}
		}
        /// <summary>
        /// Открыть папку или восстановить файл для единственного выделенного элемента.
        /// </summary>
        private void SelectItemDeleteRecovery()
        {
            DataUnit du = GetSelectedSingle();

            if (du == null)
            {
                return;
            }

            if (du.IsContainer)
            {
                treeViewFolders.Open(du);
            }
            else
            {
                RecoverSpecialDataUnitThreadStart(new[] { du });
            }
        }

        /// <summary>
        /// Перейти к родительской папке.
        /// </summary>
        private void GoVerge()
        {
            if (fileList == null || fileList.Count == 0)
            {
                return;
            }

            DataUnit firstDu = fileList.First();

            DataUnit recoveryDir = firstDu.Parent();
            if (recoveryDir == null)
            {
                return;
            }

            DataUnit rootDu = recoveryDir.Parent();
            if (rootDu == null)
            {
                return;
            }
            treeViewFolders.Open(rootDu);
        }

		private void listMenuItemRecover_Click(object sender, EventArgs e)
		{
            if (viewRecovery.SelectedIndices.Count == 0)
            {
                return;
            }
            RecoverSpecialDataUnitThreadStart(GetSelected().ToArray());
        }

	    private void RecoverSpecialDataUnitThreadStart(DataUnit[] dataUnits)
	    {
            Account account = Global.Account;
	        if (AccountExtensions.CheckMfaStateAndTerminate(account, true))
	        {
	            return;
	        }

	        // TurnOffFailOverRecovery is passed as is into the failOver slot of the context.
	        bool failOver = Config.Instance.TurnOffFailOverRecovery;
	        var f = new FrmRecoveryPath { Icon = ImageResource.ApplicationIcon };
            string recoveryPath;
	        bool originalPathInclude;
	        bool recoveryAllVersions;
	        bool saveToOriginalLocation;
	        using (f)
	        {
	            // Cancelling the path dialog starts nothing.
	            if (f.ShowDialog() != DialogResult.OK)
	            {
	                return;
	            }
	            recoveryPath = f.RecoveryPath;
                originalPathInclude = f.OriginalPathInclude;
	            recoveryAllVersions = f.RecoverAllVersion;
	            saveToOriginalLocation = f.SaveToOriginalLocation;
	        }
            // Total size is summed over all chosen units.
            var ctx = new RecoveryContext(dataUnits, account, recoveryPath, dataUnits.Sum(du => du.Size),
                originalPathInclude, failOver, recoveryAllVersions, saveToOriginalLocation);
	        RecoveryStarter.StartRecoverFiles(ctx);
	    }

		#region Component Designer generated code

		private IContainer components;
		private ContextMenuStrip listContextMenu;
		private ToolStripMenuItem listMenuCheckAll;
		private ToolStripMenuItem listMenuClearAll;
		private RecoveryTreeView treeViewFolders;
		private EditingListView viewRecovery;
		private SilentComboBox comboBoxVersions;
		private ToolStripMenuItem listMenuItemDelete;
		/// <summary>
		/// Row whose version is being edited; set on MouseUp, cleared when editing ends.
		/// </summary>
		private ListViewItem editingListViewItem;
		private ContextMenuStrip treeContextMenu;
		private ToolStripMenuItem treeMenuItemDelete;
		private ToolStripMenuItem treeMenuItemRecover;
		private ToolStripMenuItem listMenuItemRecover;
		private Splitter m_split;
		private Panel pnlService;
		private Panel pnlList;

		/// <summary>
		/// Creates the menus, splitter, version combo, list and tree, applies localized resources
		/// and wires the menu, list and tree handlers.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RecoveryControl));
			this.treeContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.treeMenuItemRecover = new System.Windows.Forms.ToolStripMenuItem();
			this.treeMenuItemDelete = new System.Windows.Forms.ToolStripMenuItem();
			this.listContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.listMenuCheckAll = new System.Windows.Forms.ToolStripMenuItem();
			this.listMenuClearAll = new System.Windows.Forms.ToolStripMenuItem();
			this.listMenuItemRecover = new System.Windows.Forms.ToolStripMenuItem();
			this.listMenuItemDelete = new System.Windows.Forms.ToolStripMenuItem();
			this.m_split = new System.Windows.Forms.Splitter();
			this.comboBoxVersions = new DorbeVex.Client.Library.UI.Controls.SilentComboBox();
			this.viewRecovery = new DorbeVex.Client.Library.UI.Controls.EditingListView();
			this.treeViewFolders = new RecoveryTreeView();
			this.pnlService = new System.Windows.Forms.Panel();
			this.pnlList = new System.Windows.Forms.Panel();
			this.treeContextMenu.SuspendLayout();
			this.listContextMenu.SuspendLayout();
			this.pnlService.SuspendLayout();
			this.pnlList.SuspendLayout();
			this.SuspendLayout();
			// 
			// treeContextMenu
			// 
			resources.ApplyResources(this.treeContextMenu, "treeContextMenu");
			this.treeContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.treeMenuItemRecover,
			this.treeMenuItemDelete});
			this.treeContextMenu.Name = "contextMenuStrip";
			this.treeContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.treeMenuItemDelete_Opening);
			// 
			// treeMenuItemRecover
			// 
			this.treeMenuItemRecover.Name = "treeMenuItemRecover";
			resources.ApplyResources(this.treeMenuItemRecover, "treeMenuItemRecover");
			this.treeMenuItemRecover.Click += new System.EventHandler(this.treeMenuItemRecover_Click);
			// 
			// treeMenuItemDelete
			// 
			resources.ApplyResources(this.treeMenuItemDelete, "treeMenuItemDelete");
			this.treeMenuItemDelete.Name = "treeMenuItemDelete";
			this.treeMenuItemDelete.Click += new System.EventHandler(this.treeMenuItemDelete_Click);
			// 
			// listContextMenu
			// 
			resources.ApplyResources(this.listContextMenu, "listContextMenu");
			this.listContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.listMenuCheckAll,
			this.listMenuClearAll,
			this.listMenuItemRecover,
			this.listMenuItemDelete});
			this.listContextMenu.Name = "contextMenuStrip";
			this.listContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.listMenuItemDelete_Opening);
			// 
			// listMenuCheckAll
			// 
			this.listMenuCheckAll.Name = "listMenuCheckAll";
			resources.ApplyResources(this.listMenuCheckAll, "listMenuCheckAll");
			this.listMenuCheckAll.Click += new System.EventHandler(this.checkAllMenuItem_Click);
			// 
			// listMenuClearAll
			// 
			this.listMenuClearAll.Name = "listMenuClearAll";
			resources.ApplyResources(this.listMenuClearAll, "listMenuClearAll");
			this.listMenuClearAll.Click += new System.EventHandler(this.clearAllmenuItem_Click);
			// 
			// listMenuItemRecover
			// 
			this.listMenuItemRecover.Name = "listMenuItemRecover";
			resources.ApplyResources(this.listMenuItemRecover, "listMenuItemRecover");
			this.listMenuItemRecover.Click += new System.EventHandler(this.listMenuItemRecover_Click);
			// 
			// listMenuItemDelete
			// 
			resources.ApplyResources(this.listMenuItemDelete, "listMenuItemDelete");
			this.listMenuItemDelete.Name = "listMenuItemDelete";
			this.listMenuItemDelete.Click += new System.EventHandler(this.buttonDelete_Click);
			// 
			// m_split
			// 
			this.m_split.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.m_split, "m_split");
			this.m_split.Name = "m_split";
			this.m_split.TabStop = false;
			// 
			// comboBoxVersions
			// 
			this.comboBoxVersions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboBoxVersions, "comboBoxVersions");
			this.comboBoxVersions.Name = "comboBoxVersions";
			this.comboBoxVersions.SelectedIndexChanged += new System.EventHandler(this.OnDataTimeColumnSelectedChanged);
			// 
			// viewRecovery
			// 
			this.viewRecovery.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.viewRecovery.ContextMenuStrip = this.listContextMenu;
			resources.ApplyResources(this.viewRecovery, "viewRecovery");
			this.viewRecovery.FullRowSelect = true;
			this.viewRecovery.GridLines = true;
			this.viewRecovery.HideSelection = false;
			this.viewRecovery.Name = "viewRecovery";
			this.viewRecovery.UseCompatibleStateImageBehavior = false;
			this.viewRecovery.View = System.Windows.Forms.View.Details;
			this.viewRecovery.SubItemEndEditing += new DorbeVex.Client.Library.UI.Controls.SubItemEndEditingEventHandler(this.OnSubItemEndEditing);
			this.viewRecovery.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.viewRecovery_ColumnClick);
			this.viewRecovery.DoubleClick += new System.EventHandler(this.viewRecovery_DoubleClick);
			this.viewRecovery.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.viewRecovery_KeyPress);
			this.viewRecovery.MouseUp += new System.Windows.Forms.MouseEventHandler(this.viewRecovery_MouseUp);
			// 
			// treeViewFolders
			// 
			this.treeViewFolders.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.treeViewFolders.ContextMenuStrip = this.treeContextMenu;
			resources.ApplyResources(this.treeViewFolders, "treeViewFolders");
			this.treeViewFolders.HideSelection = false;
			this.treeViewFolders.ItemHeight = 18;
			this.treeViewFolders.Name = "treeViewFolders";
			this.treeViewFolders.ThreeStateCheckBoxes = false;
			this.treeViewFolders.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewFolders_AfterSelect);
			// 
			// pnlService
			// 
			this.pnlService.BackColor = System.Drawing.Color.Silver;
			this.pnlService.Controls.Add(this.treeViewFolders);
			resources.ApplyResources(this.pnlService, "pnlService");
			this.pnlService.Name = "pnlService";
			// 
			// pnlList
			// 
			this.pnlList.BackColor = System.Drawing.Color.Silver;
			this.pnlList.Controls.Add(this.comboBoxVersions);
			this.pnlList.Controls.Add(this.viewRecovery);
			resources.ApplyResources(this.pnlList, "pnlList");
			this.pnlList.Name = "pnlList";
			// 
			// RecoveryControl
			// 
			this.AllowDrop = true;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Silver;
			this.Controls.Add(this.pnlList);
			this.Controls.Add(this.m_split);
			this.Controls.Add(this.pnlService);
			this.Name = "RecoveryControl";
			this.treeContextMenu.ResumeLayout(false);
			this.listContextMenu.ResumeLayout(false);
			this.pnlService.ResumeLayout(false);
			this.pnlList.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		protected override void Dispose(bool disposing)
		{
			// Disposes designer components, then the base control.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion
	}
}

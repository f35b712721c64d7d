/*
 * Presents a two-pane picker for choosing what gets backed up: a folder tree on the left and a
 * virtual, checkbox file list on the right, with a splitter between them whose position is saved.
 * Selecting a tree node reads that folder's files through FileProvider into a FileList. List rows
 * are then built on demand from that list, cached by index, and take their checked state and
 * colour from ProtectManager. Checking or unchecking a row goes through ItemCheck, which writes
 * the change to ProtectManager, may ask for confirmation or put the old state back. Three flags
 * (_checkedChanging, _dontTracebackOne, _liveProtectChanging) turn off that write-back, its
 * messages or the re-sync during bulk or code-driven changes. Context menus on both panes toggle
 * live protection, exclude items through the smart-scanner settings (raising Excluded with a size)
 * and manage network connections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Alphaleonis.Win32.Filesystem;
using VALSAFEN.Client.Core.Engines;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Backup.FileSystem;
using VALSAFEN.Client.Core.Engines.Backup.SmartScanner;
using VALSAFEN.Client.Core.Engines.Tools;
using VALSAFEN.Client.Core.AppServices;
using static VALSAFEN.Client.Core.Global;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.SharedEverywhere;
using DorbeVex.Client.Library.Core.Backup.FileSystem;
using Integration.PInvoke.FileSystemProvider;
using DorbeVex.Client.Library.Properties;
using DorbeVex.Client.Library.UI.Controls;
using DorbeVex.Client.Library.UI.Tools;
using DorbeVex.Client.Library.Tools;

namespace DorbeVex.Client.Library.UI.UserControls
{
    /// <summary>
    /// ProtectManager is read from the tree view, so every check, exclusion and live-protect change
    /// made here goes to the tree's manager.
    /// </summary>
    public class BackupTree : VALSAFENUserControl
    {
        #region events

        /// <summary>
        /// Handlers are called from the splitter's own moving handler after the clamp, so they see
        /// the limited SplitX.
        /// </summary>
        public event Action<SplitterEventArgs> SplitterMoving
        {
            add => _splitterMoving += value;
            remove => _splitterMoving -= value;
        }

        #endregion

        #region public

        public BackupTree()
        {
            // Must run before anything else: treeView, which supplies ProtectManager, is created
            // here.
            InitializeComponent();
            // Invoke needs a delegate instance; it is stored once so OnFoldersChangeState can
            // re-invoke itself on the UI thread.
            _onFoldersChangeStateHandler = OnFoldersChangeState;
            if (ProtectManager is ProtectManagerUi uiManager)
                uiManager.OwnerForm = this;
            // Subscribed for the control's lifetime; RefreshNodeContent unsubscribes and
            // resubscribes around its file read.
            ProtectManager.ChangeState += OnFoldersChangeState;

            splitter.SplitterMoving += (c, e) =>
            {
                // Keeps the tree pane at least 170 wide and the file pane at least 200 wide; with
                // Width 600 the split stays within 170..400. If Width is under 370, the second
                // clamp wins and can go below 170.
                if (e.SplitX < 170)
                    e.SplitX = 170;
                if (e.SplitX > Width - 200)
                    e.SplitX = Width - 200;
                _splitterMoving?.Invoke(e);
            };

            splitter.SplitterMoved +=
                (c, e) =>
                {
                    // Stored at default DPI and converted back in LoadStartNodes, so the saved
                    // width maps to the same visual size at another scaling; the config is saved
                    // on every completed drag.
                    Config.Instance.FileFolderWizardSplitterPosition = DpiTools.ToDefaultDpi(this, splitter.SplitPosition);
                    Config.Instance.Save();
                };
            // With this setting the context menus also show on a left-docked menu strip: the
            // focused pane attaches its menu and detaches it on focus loss.
            if (ApplicationSettings.QAAContextMenuToToolBar)
            {
                _mainMenuStrip = new MenuStrip { Name = "_mainMenuStrip_BackupTree", Dock = DockStyle.Left };
                Controls.Add(_mainMenuStrip);

                treeView.GotFocus += FocusTreeView;
                treeView.LostFocus += LostFocusTreeView;
                ltvFiles.GotFocus += (c, e) => cmFiles.AttachToMenuStrip(_mainMenuStrip);
                ltvFiles.LostFocus += LostFocusFilesView;
            }
        }

        void LostFocusFilesView(object c, EventArgs e)
        {
            cmFiles.DetachFromMenuStrip(_mainMenuStrip);
        }

        void LostFocusTreeView(object c, EventArgs e)
        {
            cmTree.DetachFromMenuStrip(_mainMenuStrip);
        }

        void FocusTreeView(object c, EventArgs e)
        {
            cmTree.AttachToMenuStrip(_mainMenuStrip);
        }

        /// <summary>
        /// The tree and the file list share this provider; RefreshNodeContent reads folder contents
        /// through it.
        /// </summary>
        public IFileSystemProvider FileProvider
        {
            get
            {
                return treeView.FileSystemProvider;
            }
            set
            {
                treeView.FileSystemProvider = value;
            }
        }

        public IProtectManager ProtectManager
        {
            get { return treeView.ProtectManager; }
        }

        public ThreeStateTreeView TreeViewControl
        {
            get { return treeView; }
        }

        /// <summary>
        /// When false, rows get no live-protect colouring and both context menus hide their
        /// live-protect items.
        /// </summary>
        public bool EnableLiveProtect
        {
            get { return _enableLiveProtect; }
            set { _enableLiveProtect = value; }
        }

        /// <summary>
        /// When null, the exclude commands only update the view and never raise Excluded.
        /// </summary>
        public SmartScannerSettings ScannerSettings
        {
            get { return _scannerSettings; }
            set { _scannerSettings = value; }
        }

        /// <summary>
        /// Controls the file menu's Exclude item and separator, and whether the tree menu opens at
        /// all for ordinary folder nodes.
        /// </summary>
        [DefaultValue(false)]
        public bool CanExclude
        {
            get { return _canExclude; }
            set { _canExclude = value; }
        }

        public int SplitPosition => splitter.SplitPosition;

        #endregion

        #region private

        /// <summary>
        /// Virtual items for ListView
        /// </summary>
        readonly Dictionary<int, ListViewItem> _files = new Dictionary<int, ListViewItem>();
        /// <summary>
        /// Background for rows ProtectManager reports as scanned; cmExclude_Click resets it to
        /// white.
        /// </summary>
        readonly Color _scannedColor = Color.MistyRose;
        /// <summary>
        /// Do not commit taraback when adding or removing mass of items
        /// </summary>
        bool _dontTracebackOne;
        /// <summary>
        /// Do not commit traceback when changing checked state for node
        /// </summary>
        bool _checkedChanging;
        /// <summary>
        /// Do not comit traceback when file or folder is enabling or disabling live protect
        /// </summary>
        bool _liveProtectChanging;

        bool _enableLiveProtect;

        /// <summary>
        /// Created on first use by GetFiles; holds the raw file data behind the virtual rows.
        /// </summary>
        FileList _files2;
        Action<SplitterEventArgs> _splitterMoving;

        /// <summary>
        /// Null unless the menu-to-toolbar setting is on; the focus handlers that use it are only
        /// subscribed in that case.
        /// </summary>
        private readonly MenuStrip _mainMenuStrip;

        /// <summary>
        /// is SmartScanner used?
        /// </summary>
        SmartScannerSettings _scannerSettings;
        bool _canExclude;
        /// <summary>
        /// Backing delegate for Excluded, called through RaiseExcluded.
        /// </summary>
        Action<long> _excluded;

        /// <summary>
        /// RetrieveVirtualItem bits are OR-ed over the selected rows by
        /// EvalSelectedItemsLiveProtectedStates; a value with both Protected and NotProtected (3)
        /// means the selection is mixed.
        /// </summary>
        [Flags]
        enum LiveProtectStates
        {
            None = 0,
            Protected = 1,
            NotProtected = 2,
            UnderLiveProtResourse = 4
        }

        private FileList GetFiles()
        {
            return _files2 ?? (_files2 = new FileList());
        }

        /// <summary>
        /// Each call passes the size returned by the scanner settings for one exclusion.
        /// </summary>
        public event Action<long> Excluded
        {
            add { _excluded += value; }
            remove { _excluded -= value; }
        }

        /// <summary>
        /// Load all start nodes: Documents, Desktop etc
        /// </summary>
        public void LoadStartNodes(string userName)
        {
            // From another thread the method re-enters itself through Invoke, which blocks until
            // the UI thread has run it.
            try
            {
                if (InvokeRequired)
                {
                    Action<string> a = LoadStartNodes;
                    Invoke(a, userName);
                    return;
                }
                // -1 when nothing is stored, so only a positive saved position is applied.
                var splitterPosition = Config.Instance.FileFolderWizardSplitterPosition ?? -1;
                if (splitterPosition > 0)
                    splitter.SplitPosition = DpiTools.ToCurrentDpi(this, splitterPosition);
                ltvFiles.BeginUpdate();
                try
                {
                    // A virtual list holds no items to clear: its size alone sets the rows.
                    ltvFiles.SetVirtualListSize(0);
                    // Columns are rebuilt on every call, so repeated loads do not stack duplicate
                    // headers.
                    ltvFiles.Columns.Clear();
                    foreach (var column in FieldColumns())
                    {
                        var width = ResolveColumnWidth(column);
                        var columnHeader = new ColumnHeader { Text = column, Width = width };
                        ltvFiles.Columns.Add(columnHeader);
                    }
                    ltvFiles.SmallImageList = ImagesProvider.Instance.ImagesSmall;
                }
                finally
                {
                    ltvFiles.EndUpdate();
                }

                // Start nodes load only after the list columns exist.
                treeView.LoadStartNodes(userName, true);
            }
            catch (Exception ex)
            {
                // An exception raised after the control is disposed, such as during form close, is
                // only logged; any other is rethrown.
                if (!IsDisposed)
                    throw;
                Log.Debug(ex);
            }
        }

        /// <summary>
        /// This order sets the column order and must match the sub-item order in
        /// CreateListViewItemByFileInfo.
        /// </summary>
        List<string> FieldColumns()
        {
            return new List<string>
                    {
                        Resources.lv_Name,
			            Resources.lv_Size,
			            Resources.lv_Type,
			            Resources.lv_DateModified
                    };
        }

        /// <summary>
        /// Matches by localized header text; any header not listed gets width 60.
        /// </summary>
        int ResolveColumnWidth(string column)
        {
            if (column == Resources.lv_Name)
                return 197;
            if (column == Resources.lv_Size)
                return 71;
            if (column == Resources.lv_Type)
                return 125;
            if (column == Resources.lv_DateModified)
                return 120;
            return 60;
        }

        /// <summary>
        /// Queued with BeginInvoke, so a caller on another thread returns before the refresh runs.
        /// It reloads the start nodes for the current login, updates the root check states, then
        /// reloads the files of the selected node.
        /// </summary>
        public void RefreshContent()
        {
            if (InvokeRequired)
            {
                Action a = RefreshContent;
                BeginInvoke(a);
                return;
            }
            treeView.LoadStartNodes(Account.Login, false);
            treeView.RefreshRootsCheckStates();
            RefreshNodeContent(treeView.SelectedNode);
        }

        /// <summary>
        /// Each sub-item is coloured as well as the item, so the whole row in Details view shows
        /// the colour.
        /// </summary>
        void SetItemColor(ListViewItem item, Color color)
        {
            foreach (ListViewItem.ListViewSubItem subItem in item.SubItems)
                subItem.BackColor = color;
            item.BackColor = color;
        }

        /// <summary>
        /// Virtual so a derived control can change how the scanned-file notice is shown.
        /// </summary>
        protected virtual void ShowMessageBox(string message)
        {
            ElriVia.Show(this, message, ElriViaButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Shared by the list's ItemCheck event and SetItemChecked. The outcome is passed back in
        /// e.NewValue: left as asked, or reset to the old state when the change is refused.
        /// </summary>
        void ItemCheck(ItemCheckEventArgs e, string path)
        {
            // Code-driven changes (row creation, reloads, the re-sync below) skip all write-back.
            if (_checkedChanging)
                return;

            if (e.NewValue == CheckState.Checked)
            {
                // A UNC path is added only if the tree's prompt accepts it; otherwise the checkbox
                // keeps its current value.
                if (path.IsUnc() && !treeView.PromptForUnc(path))
                    e.NewValue = e.CurrentValue;
                else
                    ProtectManager.AddProtectFile(path, false);
            }
            else
            {
                var needConfirmation = ProtectManager.IsScanned(path);
                // Unchecking an explicitly live-protected file needs a Yes; on No the row stays
                // checked and the method returns before the re-sync.
                if (ProtectManager.IsExplicitlyLiveProtected(path))
                {
                    var res = ElriVia.Show(this, Resources.BackupTree_UncheckLiveProtectedFile_ConfirmationMessage,
                        ElriViaButtons.YesNo, MessageBoxIcon.Exclamation);
                    if (res != DialogResult.Yes)
                    {
                        e.NewValue = CheckState.Checked;
                        return;
                    }
                }
                // Scanned files are forced back to checked and stop here. A single toggle shows the
                // message. During a bulk change (_dontTracebackOne) no message is shown, so
                // select-all over many scanned files raises no dialog per file.
                if (needConfirmation)
                {
                    e.NewValue = CheckState.Checked;
                    if (!_dontTracebackOne)
                    {
                        ShowMessageBox(Resources.BackupTree_ItemCheck_Sorry__but_you_cannot_uncheck_this_file__Please_use_context_menu_to_change_Smart_Scanner_options_);
                    }
                    return;
                }
                // Reached only for files that are not scanned, after any live-protect confirmation
                // was accepted.
                ProtectManager.RemoveProtectItem(path);
            }
            // Re-reads checked state and colour from ProtectManager so the row shows what was
            // actually recorded, whatever e.NewValue ended as. Mono's list raises ItemCheck again for
            // that Checked change (Windows' virtual list does not): the flag lets it only mirror.
            _checkedChanging = true;
            try
            {
                SetItemLiveProtectState(ltvFiles.Items[e.Index]);
            }
            finally
            {
                _checkedChanging = false;
            }
        }

        /// <summary>
        /// Runs a code-driven check change through the same flow as a user click. Example: an
        /// unchecked UNC row asked to become checked builds Unchecked→Checked. If the prompt is
        /// refused, ItemCheck sets NewValue back to Unchecked, so the row stays unchecked and is
        /// not repainted.
        /// </summary>
        void SetItemChecked(ListViewItem item, bool isChecked, bool checkRepaint)
        {
            if (item.Checked != isChecked)
            {
                bool prev = item.Checked;
                // The state before the change is the opposite of the target, because this block
                // runs only when the two differ.
                var prevState = isChecked ? CheckState.Unchecked : CheckState.Checked;
                var newState = isChecked ? CheckState.Checked : CheckState.Unchecked;
                var e = new ItemCheckEventArgs(item.Index, newState, prevState);
                // Tag holds the file's full path, set in CreateListViewItemByFileInfo.
                ItemCheck(e, item.Tag.ToString());
                item.Checked = e.NewValue == CheckState.Checked;
                // Repaints only on a real change; bulk callers pass false and invalidate once at
                // the end.
                if (checkRepaint && item.Checked != prev)
                {
                    var lw = item.ListView;
                    lw?.Invalidate(item.Bounds);
                }
            }
        }

        /// <summary>
        /// Reading Items[i] on a virtual list raises RetrieveVirtualItem, so every row of the
        /// folder is built and cached here. _dontTracebackOne stops the scanned-file message from
        /// appearing once per file.
        /// </summary>
        void SelectAllFilesInFolder(bool isSelected)
        {
            _dontTracebackOne = true;
            for (int i = 0; i < ltvFiles.Items.Count; i++)
            {
                SetItemChecked(ltvFiles.Items[i], isSelected, false);
            }
            ltvFiles.Invalidate(ltvFiles.Bounds);
            _dontTracebackOne = false;
        }

        /// <summary>
        /// _checkedChanging is held for the whole reload, so rows built while the list fills never
        /// write back to ProtectManager.
        /// </summary>
        void RefreshNodeContent(TreeNode node)
        {
            _checkedChanging = true;
            ltvFiles.BeginUpdate();
            try
            {
                // Both caches and the list size are reset first, so every early return below
                // leaves an empty list.
                GetFiles().ClearFiles();
                _files.Clear();
                ltvFiles.SetVirtualListSize(0);

                if (node?.Tag == null)
                {
                    ltvFiles.EndUpdate();
                    return;
                }
                // An unopened network connection or an empty path leaves the list empty.
                if (node.Tag is NetworkConnection nc && !nc.IsOpened) return;
                var nodePath = node.Tag.ToString();
                if (string.IsNullOrEmpty(nodePath)) return;
                // OnFoldersChangeState calls this method, so it is detached here to stop it
                // re-entering while the list is filled.
                ProtectManager.ChangeState -= OnFoldersChangeState;
                try
                {
                    var fsInfo = FileProvider.GetFilesSwallowExceptions(nodePath, true);
                    GetFiles().AppendFiles(fsInfo);
                    // The size is set only after the files are appended, so RetrieveVirtualItem
                    // only asks for indices that exist.
                    ltvFiles.SetVirtualListSize(GetFiles().Count);
                }
                catch (Exception ex)
                {
                    // On failure the error is logged and shown with no owner window, and the list
                    // stays at size 0.
                    SysLog.Error(ex);
                    ElriVia.Show(null, ex.Message, ElriViaButtons.OK, MessageBoxIcon.Asterisk);
                }
                finally
                {
                    ProtectManager.ChangeState += OnFoldersChangeState;
                }
            }
            finally
            {
                ltvFiles.EndUpdate();
                _checkedChanging = false;
            }
        }

        /// <summary>
        /// _checkedChanging is set so the SetItemChecked calls here only set Checked and never
        /// reach ProtectManager; the new item is not yet in the list.
        /// </summary>
        ListViewItem CreateListViewItemByFileInfo(SmallFileInfo fileInfo)
        {
            _checkedChanging = true;
            var item = new ListViewItem();
            try
            {
                item.Text = fileInfo.Name;
                // Sub-items follow the FieldColumns order: size, type description, then last write
                // time.
                item.SubItems.Add(fileInfo.Length.ToSizeString());
                item.SubItems.Add(FileInfoService.GetFileTypeDescriptionByPath(fileInfo.FullName));
                item.SubItems.Add(fileInfo.LastWriteTime.ToString());

                item.ImageIndex = ImagesProvider.Instance.GetImageIndex(NodeType.File, item.Text, false);
                // The full path in Tag is what every other handler reads back to query
                // ProtectManager.
                item.Tag = fileInfo.FullName;
                var isUnderScanned = ProtectManager.IsScanned(fileInfo.FullName);
                // A scanned file is shown checked even when it is not in the protected set.
                var needChek = isUnderScanned || ProtectManager.IsProtected(fileInfo.FullName);
                SetItemChecked(item, needChek, true);
                if (isUnderScanned)
                    SetItemColor(item, _scannedColor);

                // SetItemLiveProtectState re-reads Checked from IsProtected and sets the colour.
                // After that, a file that is explicitly live-protected but not otherwise checked
                // is checked.
                if (EnableLiveProtect)
                {
                    SetItemLiveProtectState(item);
                    var isLiveProtectExplicitly = ProtectManager.IsExplicitlyLiveProtected(fileInfo.FullName);
                    var needCheckBecauseOfLiveProtect = isLiveProtectExplicitly && !needChek;
                    if (needCheckBecauseOfLiveProtect)
                        SetItemChecked(item, true, true);
                }
            }
            catch (Exception e)
            {
                // On error the failure is logged, and the partly filled item is still returned and
                // cached.
                SysLog.Error(e);
            }
            finally
            {
                _checkedChanging = false;
            }
            return item;
        }

        /// <summary>
        /// Rows are built lazily: the list asks for each index only when it needs to show or read
        /// it.
        /// </summary>
        void OnRequestVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            e.Item = GetCachedOrCreateListViewItem(e.ItemIndex);
        }

        /// <summary>
        /// Also called directly by cmTreeExclude_Click to reload the list after an exclusion.
        /// </summary>
        void OnAfterSelect(object sender, TreeViewEventArgs e)
        {
            RefreshNodeContent(e.Node);
        }
        private readonly Action<object, ChangeStateEventArgs> _onFoldersChangeStateHandler;

        /// <summary>
        /// Reloads the list when the changed item is a folder whose path is a prefix of the
        /// selected path plus separator. Example: e.Path "D:\Data" with selected "D:\Data\Photos"
        /// gives "D:\Data\Photos\", which starts with it, so the list reloads. From another thread
        /// it re-runs through a blocking Invoke.
        /// </summary>
        void OnFoldersChangeState(object sender, ChangeStateEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(_onFoldersChangeStateHandler, sender, e);
                return;
            }
            var node = treeView.SelectedNode;
            if (node?.Tag != null)
            {
                var selectedNodePath = node.Tag.ToString();
                selectedNodePath = selectedNodePath.AppendDirectorySeparator();
                var nodeIsFolderButChangedItemIsFile =
                    !e.IsFile &&
                    selectedNodePath.StartsWith(e.Path, StringComparison.OrdinalIgnoreCase);
                if (nodeIsFolderButChangedItemIsFile)
                    RefreshNodeContent(node);
            }
        }

        /// <summary>
        /// Example: with 3 files, index 1 is built from fl[1] and kept in _files, so later requests
        /// reuse it.
        /// </summary>
        ListViewItem GetCachedOrCreateListViewItem(int itemIndex)
        {
            ListViewItem item;
            if (!_files.TryGetValue(itemIndex, out item))
            {
                var fl = GetFiles();
                if (fl.Count > itemIndex)
                {
                    item = CreateListViewItemByFileInfo(fl[itemIndex]);
                    _files[itemIndex] = item;
                }
                else
                {
                    // A blank row with one empty sub-item per column is returned but not cached,
                    // so once the list grows that index gets a real row.
                    item = new ListViewItem();
                    // fill the wender area smootly, otherwise the are "Header" will be streched to wender item
                    for (var i = 0; i < ltvFiles.Columns.Count; i++)
                        item.SubItems.Add(string.Empty);
                }
            }
            return item;
        }

        /// <summary>
        /// Green marks a live-protected folder; black resets it.
        /// </summary>
        void PaintFolderAsLiveProtect(TreeNode treeNode, bool isLiveProtect)
        {
            treeNode.ForeColor = isLiveProtect ? Color.Green : Color.Black;
        }

        /// <summary>
        /// Checked mirrors IsProtected and overwrites any earlier check; the text is green only
        /// when the path is both protected and live-protected.
        /// </summary>
        void SetItemLiveProtectState(ListViewItem item)
        {
            var path = item.Tag.ToString();
            var isChecked = ProtectManager.IsProtected(path);
            var isLiveProtect = isChecked && ProtectManager.IsLiveProtected(path);
            item.ForeColor = isLiveProtect ? Color.Green : Color.Black;
            item.Checked = isChecked;
        }

        /// <summary>
        /// The under-folder test comes first, so a file both explicitly live-protected and under a
        /// live-protected folder counts only as UnderLiveProtResourse. Example: selected rows
        /// explicit, then plain give 1 then 3, and the loop stops.
        /// </summary>
        LiveProtectStates EvalSelectedItemsLiveProtectedStates()
        {
            var states = 0;
            for (var i = 0; i < ltvFiles.Items.Count; i++)
            {
                var item = ltvFiles.Items[i];
                if (item.Selected)
                {
                    var path = item.Tag.ToString();
                    var isLiveProtect = ProtectManager.IsExplicitlyLiveProtected(path);
                    var isUnderLiveProtectFolder = ProtectManager.IsUnderLiveProtectedFolder(path);
                    if (isUnderLiveProtectFolder)
                        states |= (int) LiveProtectStates.UnderLiveProtResourse;
                    else if (isLiveProtect)
                        states |= (int) LiveProtectStates.Protected;
                    else
                        states |= (int) LiveProtectStates.NotProtected;
                    // break if both bits are 1
                    if ((states & 3) == 3)
                        break;
                }
            }
            return (LiveProtectStates) states;
        }

        /// <summary>
        /// Does nothing while _liveProtectChanging is set. The tree handlers clear the flag in
        /// their finally and then call this, so it runs once after the change. Reading Items builds
        /// every row of the folder.
        /// </summary>
        void FixItemsLiveProtectState()
        {
            if (_liveProtectChanging)
                return;
            // fix items
            for (int i = 0; i < ltvFiles.Items.Count; i++)
            {
                var item = ltvFiles.Items[i];
                SetItemLiveProtectState(item);
            }
        }

        /// <summary>
        /// Each live-protect item is shown only with EnableLiveProtect. It is enabled only when the
        /// selection has that state somewhere, no selected row lies under a live-protected folder,
        /// and the first selected row is not UNC.
        /// </summary>
        void cmFiles_Opening(object sender, CancelEventArgs e)
        {
            cmFilesDisableLiveProtect.Visible = EnableLiveProtect;
            cmFilesEnableLiveProtect.Visible = EnableLiveProtect;
            var hasSelection = ltvFiles.SelectedIndices.Count > 0;
            if (hasSelection && EnableLiveProtect)
            {
                var states = EvalSelectedItemsLiveProtectedStates();
                // Only the first selected row is tested for UNC.
                var isUnc = PathUtils.IsUnc(ltvFiles.Items[ltvFiles.SelectedIndices[0]].Tag.ToString());
                var isUnderLiveProtectFolder = (states & LiveProtectStates.UnderLiveProtResourse) == LiveProtectStates.UnderLiveProtResourse;
                cmFilesDisableLiveProtect.Enabled = (states & LiveProtectStates.Protected) == LiveProtectStates.Protected && !isUnderLiveProtectFolder && !isUnc;
                cmFilesEnableLiveProtect.Enabled = (states & LiveProtectStates.NotProtected) == LiveProtectStates.NotProtected && !isUnderLiveProtectFolder && !isUnc;
            }
            cmExclude.Enabled = hasSelection;
            cmSelectedItems.Visible = hasSelection;
            cmExclude.Visible = CanExclude;
            cmSeparator.Visible = CanExclude;
            // Select/unselect-all depend on the folder's file count, not on the selection.
            cmSelectAll.Enabled = ltvFiles.VirtualListSize > 0;
            cmUnselectAll.Enabled = ltvFiles.VirtualListSize > 0;
        }

        /// <summary>
        /// Bound to the file menu's disable-live-protect item. For each selected row it turns off
        /// live protection, restores the scanned colour if needed and re-syncs the row.
        /// cmExclude_Click also calls it.
        /// </summary>
        void cmFolderEnableLiveProtect_Click(object sender, EventArgs e)
        {
            foreach (int idx in ltvFiles.SelectedIndices)
            {
                var item = ltvFiles.Items[idx];
                var path = item.Tag.ToString();
                if (ProtectManager.IsScanned(path))
                    SetItemColor(item, _scannedColor);
                ProtectManager.DisableLiveProtectFile(item.Tag.ToString());
                SetItemLiveProtectState(item);
            }
        }

        /// <summary>
        /// For each selected row, in order: live protection is disabled for the selection, the
        /// background becomes white, the scanner settings exclude the path and Excluded is raised
        /// with the returned size, then the row is unchecked through ItemCheck.
        /// </summary>
        void cmExclude_Click(object sender, EventArgs e)
        {
            foreach (int idx in ltvFiles.SelectedIndices)
            {
                var item = ltvFiles.Items[idx];
                var path = item.Tag.ToString();
                cmFolderEnableLiveProtect_Click(sender, e);
                SetItemColor(item, Color.White);
                if (_scannerSettings != null)
                {
                    var size = _scannerSettings.ExcludeFile(path);
                    RaiseExcluded(size);
                }
                SetItemChecked(item, false, true);
            }
        }

        void RaiseExcluded(long size)
        {
            _excluded?.Invoke(size);
        }

        /// <summary>
        /// Only the three listed CanExclude results lead to a forced exclusion. In every case the
        /// list is reloaded and the root check states are refreshed.
        /// </summary>
        void cmTreeExclude_Click(object sender, EventArgs e)
        {
            var node = treeView.SelectedNode;
            if (node?.Tag != null)
            {
                var path = node.Tag.ToString();
                if (_scannerSettings != null)
                {
                    var result = _scannerSettings.CanExclude(path);
                    if (result == ExcludeResult.PartiallyExcluded || result == ExcludeResult.Allowed || result == ExcludeResult.HasIncludedChildren)
                    {
                        var size = _scannerSettings.ExcludeFolderByForce(path);
                        RaiseExcluded(size);
                    }
                }
                OnAfterSelect(treeView, new TreeViewEventArgs(node));
                ltvFiles.Refresh();
                treeView.RefreshRootsCheckStates();
            }
        }

        /// <summary>
        /// The node is removed from the tree before its connection is disposed, so the tree never
        /// holds a disposed connection.
        /// </summary>
        void cmTreeRemoveConnection_Click(object sender, EventArgs e)
        {
            var node = treeView.SelectedNode;
            var networkConnection = treeView.GetNetworkConnectionFrom(node);
            if (networkConnection == null)
                return;
            treeView.RemoveNetworkConnection(node);
            networkConnection.Dispose();
        }

        /// <summary>
        /// The file list is reloaded only when the edit dialog reports a change.
        /// </summary>
        void cmTreeEditConnection_Click(object sender, EventArgs e)
        {
            var node = treeView.SelectedNode;
            if (node == null)
                return;
            // The connection stays owned by the tree node and is not disposed here.
            var networkConnection = treeView.GetNetworkConnectionFrom(node);
            if (networkConnection == null)
                return;
            if (treeView.EditNetworkConnection(networkConnection))
                RefreshNodeContent(node);
        }

        void cmAddLocalLocation_Click(object sender, EventArgs e)
        {
            treeView.NewNetworkConnection(null, null);
        }

        /// <summary>
        /// Picks menu items by node kind. The "add new" node shows only Add location. A connection
        /// node shows Edit/Remove. A child of a connection cancels the menu. Any other node shows
        /// Exclude and opens only when CanExclude is set. The live-protect part below still runs in
        /// all but the first case.
        /// </summary>
        void cmTree_Opening(object sender, CancelEventArgs e)
        {
            // disabling for All my computer
            if (treeView.IsSelectedNodeAddNewNetwork())
            {
                cmAddLocalLocation.Visible = true;
                cmTreeExclude.Visible = false;
                cmTreeEditConnection.Visible = false;
                cmTreeRemoveConnection.Visible = false;
                return;
            }
            cmAddLocalLocation.Visible = false;
            var node = treeView.SelectedNode;
            var networkConnection = treeView.GetNetworkConnectionFrom(node);
            if (networkConnection != null)
            {
                cmTreeExclude.Visible = false;
                cmTreeEditConnection.Visible = true;
                cmTreeRemoveConnection.Visible = true;
            }
            else
            {
                // Nodes inside a network connection get no tree menu.
                if (treeView.IsParentNodeIsNetworkConnectionFor(node))
                {
                    e.Cancel = true;
                }
                else
                {
                    cmTreeEditConnection.Visible = false;
                    cmTreeRemoveConnection.Visible = false;
                    cmTreeExclude.Visible = true;
                    e.Cancel = !CanExclude;
                }
            }

            // we need check for null because on Touch Screen computers cmTree.MouseDown missed
            if (EnableLiveProtect && node?.Tag != null)
            {
                cmTreeEnableLiveProtect.Visible = true;
                cmTreeDisableLiveProtect.Visible = true;
                var path = node.Tag.ToString();
                var isLiveProtect = ProtectManager.IsExplicitlyLiveProtected(path);
                var isUnderLiveProtectFolder = ProtectManager.IsUnderProtectedFolder(path);
                var problemFolder = IsProblemFolder(path);
                var isUNC = PathUtils.IsUnc(path);
                // Example: an explicitly live-protected local folder, not under a protected folder
                // and not a system folder, enables Disable and leaves Enable off.
                cmTreeDisableLiveProtect.Enabled = isLiveProtect && !isUnderLiveProtectFolder && !problemFolder && !isUNC;
                cmTreeEnableLiveProtect.Enabled = !isLiveProtect && !isUnderLiveProtectFolder && !problemFolder && !isUNC;
            }
            else
            {
                cmTreeEnableLiveProtect.Visible = false;
                cmTreeDisableLiveProtect.Visible = false;
            }
        }

        /// <summary>
        /// Example: with Windows in "C:\Windows", "C:\" and "C:\Windows\System32" both return true,
        /// while "C:\Program Files\App" returns false.
        /// </summary>
        static bool IsProblemFolder(string path)
        {
            Guard.AgainstNullOrEmpty(path, "path");
            path = path.AppendDirectorySeparator();

            // matching Windows root or folder under it
            var windowsFolder = Environment.GetFolderPath(Environment.SpecialFolder.Windows).AppendDirectorySeparator();
            var windowsRoot = Path.GetPathRoot(windowsFolder);
            // Only the drive root holding Windows counts; roots of other drives do not.
            if (path.Equals(windowsRoot, StringComparison.OrdinalIgnoreCase))
                return true;
            if (path.StartsWith(windowsFolder, StringComparison.OrdinalIgnoreCase))
                return true;

            // matching Program Files
            var programFilesFolder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles).AppendDirectorySeparator();
            // Program Files counts only as an exact match; its subfolders are allowed.
            if (path.Equals(programFilesFolder, StringComparison.OrdinalIgnoreCase))
                return true;

            // matching Program Files x86
            var programFilesFolderX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86).AppendDirectorySeparator();
            if (path.Equals(programFilesFolderX86, StringComparison.OrdinalIgnoreCase))
                return true;

            return false;
        }

        void OnBeforeDrawListItem(object sender, DrawListViewItemEventArgs e)
        {
            e.DrawDefault = true;
            // Only the native (Windows) list needs the toggle to draw an empty box; elsewhere it is a
            // check (ItemCheck) that invalidates the row being drawn, which is drawn again without end.
            if (!e.Item.Checked && NativeInterop.IsWinXP)
            {
                e.Item.Checked = true;
                e.Item.Checked = false;
            }
        }



        /// <summary>
        /// Space toggles all selected rows to the opposite of the first selected row's state.
        /// Example: if the first is checked, every selected row becomes unchecked whatever its own
        /// state.
        /// </summary>
        void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Space && ltvFiles.SelectedIndices.Count > 0)
            {
                // item which has focus
                var idx = ltvFiles.SelectedIndices[0];
                var item = GetCachedOrCreateListViewItem(idx);
                var check = !item.Checked;

                for (int i = 0; i < ltvFiles.SelectedIndices.Count; i++)
                {
                    var idx2 = ltvFiles.SelectedIndices[i];
                    var item2 = GetCachedOrCreateListViewItem(idx2);
                    SetItemChecked(item2, check, true);
                }
            }
        }

        /// <summary>
        /// Bound to the file menu's select-all item; it checks every file in the folder and does
        /// nothing when no tree node is selected.
        /// </summary>
        void cmOpenInOptimizedMode_Click(object sender, EventArgs e)
        {
            if (treeView.SelectedNode == null)
                return;
            SelectAllFilesInFolder(true);
        }

        void cmUnselectAll_Click(object sender, EventArgs e)
        {
            if (treeView.SelectedNode == null)
                return;
            SelectAllFilesInFolder(false);
        }

        /// <summary>
        /// Wired to MouseClick. A left click within 16 pixels of the row's left edge is treated as
        /// a checkbox click; without Ctrl it first makes the clicked row the only selection.
        /// </summary>
        void OnMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                var item = ltvFiles.GetItemAt(e.X, e.Y);
                if (item != null)
                {
                    if (e.X < item.Bounds.Left + 16)
                    {
                        if ((ModifierKeys & Keys.Control) != Keys.Control)
                            ltvFiles.SelectedIndices.Clear();
                        ltvFiles.SelectedIndices.Add(item.Index);
                        SetItemChecked(item, !item.Checked, true);
                        for (int i = 0; i < ltvFiles.SelectedIndices.Count; i++)
                        {
                            var itemIndex = ltvFiles.SelectedIndices[i];
                            if (itemIndex != item.Index)
                            {
                                ListViewItem subItem;
                                // Only rows already cached are brought in line; rows not yet built
                                // read their state from ProtectManager when created.
                                if (_files.TryGetValue(itemIndex, out subItem))
                                    if (subItem.Checked != item.Checked)
                                        SetItemChecked(subItem, item.Checked, true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Double-click only repaints the hit row.
        /// </summary>
        void OnMouseDoubleClick(object sender, MouseEventArgs e)
        {
            var hit = ltvFiles.GetItemAt(e.X, e.Y);
            if (hit != null)
                ltvFiles.Invalidate(hit.Bounds);
        }

        /// <summary>
        /// Bound to the file menu's enable-live-protect item; it adds each selected file with the
        /// live flag (ItemCheck passes false) and re-syncs its row. The flag is set per file.
        /// </summary>
        void cmFolderEnableLiveProtect_Click_1(object sender, EventArgs e)
        {
            foreach (int idx in ltvFiles.SelectedIndices)
            {
                var item = ltvFiles.Items[idx];
                try
                {
                    _liveProtectChanging = true;
                    ProtectManager.AddProtectFile(item.Tag.ToString(), true);
                    SetItemLiveProtectState(item);
                }
                finally
                {
                    _liveProtectChanging = false;
                }
            }
        }

        /// <summary>
        /// Asks for confirmation when HasFilesOrFolders reports true for the path. Answering No
        /// returns inside the try, so the finally still clears the flag and re-syncs the rows.
        /// </summary>
        void cmEnableLiveProtect_Click(object sender, EventArgs e)
        {
            // try Tree
            var selectedNode = treeView.SelectedNode;
            if (selectedNode?.Tag != null)
            {
                try
                {
                    _liveProtectChanging = true;
                    var path = selectedNode.Tag.ToString();
                    if (ProtectManager.HasFilesOrFolders(path))
                    {
                        var res =
                            ElriVia.Show(this,
                                Resources.BackupTree_EnableLiveProtectForNotEmptyFolder_ConfirmationMessage,
                                ElriViaButtons.YesNo, MessageBoxIcon.Exclamation);
                        if (res != DialogResult.Yes)
                            return;
                    }
                    ProtectManager.AddProtectDir(path, true);
                    PaintFolderAsLiveProtect(selectedNode, true);
                }
                finally
                {
                    _liveProtectChanging = false;
                    FixItemsLiveProtectState();
                }
            }
        }

        /// <summary>
        /// Turns off live protection for the selected folder, paints it black, and re-syncs every
        /// file row once the flag is cleared.
        /// </summary>
        void cmDisableLiveProtect_Click(object sender, EventArgs e)
        {
            // try Tree
            var selectedNode = treeView.SelectedNode;
            if (selectedNode?.Tag != null)
            {
                try
                {
                    _liveProtectChanging = true;
                    var path = selectedNode.Tag.ToString();
                    ProtectManager.DisableLiveProtectDir(path);
                    PaintFolderAsLiveProtect(selectedNode, false);
                }
                finally
                {
                    _liveProtectChanging = false;
                    FixItemsLiveProtectState();
                }
            }
        }

        #endregion

        #region Virtual items

        /// <summary>
        /// Note that reading should be done outside lock!
        /// </summary>
        class FileList
        {
            /// <summary>
            /// Only writes take the lock; Count and the indexer read the current list without it.
            /// </summary>
            readonly object _lockRoot = new object();
            List<SmallFileInfo> _files = new List<SmallFileInfo>();

            public int Count => _files.Count;

            public SmallFileInfo this[int ix] => _files[ix];

            public void AppendFiles(IEnumerable<SmallFileInfo> files)
            {
                lock (_lockRoot)
                {
                    _files.AddRange(files);
                }
            }

            public void ClearFiles()
            {
                lock (_lockRoot)
                {
                    // A fresh list replaces the old one instead of clearing it.
                    _files = new List<SmallFileInfo>();
                }
            }
        }

        #endregion

        /// <summary>
        /// Child controls are adjusted for the current DPI before the base handler runs.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            DpiTools.FixControlsRecurs(this);
            base.OnHandleCreated(e);
        }

        #region Component Designer generated code

        private IContainer components;
        private Panel panelTree;
        private Panel panelFiles;
        private ContextMenuStrip cmFiles;
        private ContextMenuStrip cmTree;
        private ToolStripMenuItem cmSelectAll;
        private ToolStripMenuItem cmUnselectAll;
        private BackupTreeView treeView;
        protected EditingListView ltvFiles;
        private ToolStripMenuItem cmFilesEnableLiveProtect;
        private ToolStripMenuItem cmFilesDisableLiveProtect;
        private Splitter splitter;
        private ToolStripMenuItem cmTreeExclude;
        private ToolStripSeparator cmSeparator;
        private ToolStripMenuItem cmSelectedItems;
        private ToolStripMenuItem cmExclude;
        private ToolStripMenuItem cmTreeRemoveConnection;
        private ToolStripMenuItem cmTreeEditConnection;
        private ToolStripMenuItem cmAddLocalLocation;
        private ToolStripMenuItem cmTreeEnableLiveProtect;
        private ToolStripMenuItem cmTreeDisableLiveProtect;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the panes and menus. ltvFiles is a virtual, owner-drawn Details list with
        /// checkboxes: RetrieveVirtualItem feeds rows, ItemCheck passes the row's Tag path to
        /// ItemCheck, and MouseClick goes to OnMouseDown. The file and tree menu items are bound to
        /// the click handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BackupTree));
            this.panelTree = new System.Windows.Forms.Panel();
            this.treeView = new BackupTreeView();
            this.cmTree = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmTreeExclude = new System.Windows.Forms.ToolStripMenuItem();
            this.cmTreeRemoveConnection = new System.Windows.Forms.ToolStripMenuItem();
            this.cmTreeEditConnection = new System.Windows.Forms.ToolStripMenuItem();
            this.cmAddLocalLocation = new System.Windows.Forms.ToolStripMenuItem();
            this.splitter = new System.Windows.Forms.Splitter();
            this.panelFiles = new System.Windows.Forms.Panel();
            this.ltvFiles = new DorbeVex.Client.Library.UI.Controls.EditingListView();
            this.cmFiles = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmSelectAll = new System.Windows.Forms.ToolStripMenuItem();
            this.cmUnselectAll = new System.Windows.Forms.ToolStripMenuItem();
            this.cmFilesEnableLiveProtect = new System.Windows.Forms.ToolStripMenuItem();
            this.cmFilesDisableLiveProtect = new System.Windows.Forms.ToolStripMenuItem();
            this.cmSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.cmExclude = new System.Windows.Forms.ToolStripMenuItem();
            this.cmSelectedItems = new System.Windows.Forms.ToolStripMenuItem();
            this.cmTreeEnableLiveProtect = new System.Windows.Forms.ToolStripMenuItem();
            this.cmTreeDisableLiveProtect = new System.Windows.Forms.ToolStripMenuItem();
            this.panelTree.SuspendLayout();
            this.cmTree.SuspendLayout();
            this.panelFiles.SuspendLayout();
            this.cmFiles.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelTree
            // 
            this.panelTree.BackColor = System.Drawing.Color.Silver;
            this.panelTree.Controls.Add(this.treeView);
            resources.ApplyResources(this.panelTree, "panelTree");
            this.panelTree.Name = "panelTree";
            // 
            // treeView
            // 
            this.treeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.treeView.ContextMenuStrip = this.cmTree;
            resources.ApplyResources(this.treeView, "treeView");
            this.treeView.FileSystemProvider = null;
            this.treeView.HideSelection = false;
            this.treeView.Name = "treeView";
            this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.OnAfterSelect);
            // 
            // cmTree
            // 
            this.cmTree.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmTreeExclude,
            this.cmTreeRemoveConnection,
            this.cmTreeEditConnection,
            this.cmAddLocalLocation,
            this.cmTreeEnableLiveProtect,
            this.cmTreeDisableLiveProtect});
            this.cmTree.Name = "cmTree";
            resources.ApplyResources(this.cmTree, "cmTree");
            this.cmTree.Opening += new System.ComponentModel.CancelEventHandler(this.cmTree_Opening);
            // 
            // cmTreeExclude
            // 
            this.cmTreeExclude.Name = "cmTreeExclude";
            resources.ApplyResources(this.cmTreeExclude, "cmTreeExclude");
            this.cmTreeExclude.Click += new System.EventHandler(this.cmTreeExclude_Click);
            // 
            // cmTreeRemoveConnection
            // 
            this.cmTreeRemoveConnection.Name = "cmTreeRemoveConnection";
            resources.ApplyResources(this.cmTreeRemoveConnection, "cmTreeRemoveConnection");
            this.cmTreeRemoveConnection.Click += new System.EventHandler(this.cmTreeRemoveConnection_Click);
            // 
            // cmTreeEditConnection
            // 
            this.cmTreeEditConnection.Name = "cmTreeEditConnection";
            resources.ApplyResources(this.cmTreeEditConnection, "cmTreeEditConnection");
            this.cmTreeEditConnection.Click += new System.EventHandler(this.cmTreeEditConnection_Click);
            // 
            // cmAddLocalLocation
            // 
            this.cmAddLocalLocation.Name = "cmAddLocalLocation";
            resources.ApplyResources(this.cmAddLocalLocation, "cmAddLocalLocation");
            this.cmAddLocalLocation.Click += new System.EventHandler(this.cmAddLocalLocation_Click);
            // 
            // splitter
            // 
            resources.ApplyResources(this.splitter, "splitter");
            this.splitter.Name = "splitter";
            this.splitter.TabStop = false;
            // 
            // panelFiles
            // 
            this.panelFiles.BackColor = System.Drawing.Color.Silver;
            this.panelFiles.Controls.Add(this.ltvFiles);
            resources.ApplyResources(this.panelFiles, "panelFiles");
            this.panelFiles.Name = "panelFiles";
            // 
            // ltvFiles
            // 
            this.ltvFiles.AllowColumnReorder = true;
            this.ltvFiles.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.ltvFiles.CheckBoxes = true;
            this.ltvFiles.ContextMenuStrip = this.cmFiles;
            resources.ApplyResources(this.ltvFiles, "ltvFiles");
            this.ltvFiles.FullRowSelect = true;
            this.ltvFiles.GridLines = true;
            this.ltvFiles.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.ltvFiles.Name = "ltvFiles";
            this.ltvFiles.OwnerDraw = true;
            this.ltvFiles.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.ltvFiles.UseCompatibleStateImageBehavior = false;
            this.ltvFiles.View = System.Windows.Forms.View.Details;
            this.ltvFiles.VirtualMode = true;
            this.ltvFiles.DrawColumnHeader += (c, e) => e.DrawDefault = true;
            this.ltvFiles.DrawItem += new System.Windows.Forms.DrawListViewItemEventHandler(this.OnBeforeDrawListItem);
            this.ltvFiles.ItemCheck += (c, e) => ItemCheck(e, ltvFiles.Items[e.Index].Tag.ToString());
            this.ltvFiles.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.OnRequestVirtualItem);
            this.ltvFiles.MouseClick += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
            this.ltvFiles.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.OnMouseDoubleClick);
            this.ltvFiles.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnKeyDown);
            // 
            // cmFiles
            // 
            resources.ApplyResources(this.cmFiles, "cmFiles");
            this.cmFiles.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmSelectAll,
            this.cmUnselectAll,
            this.cmFilesEnableLiveProtect,
            this.cmFilesDisableLiveProtect,
            this.cmSeparator,
            this.cmExclude});
            this.cmFiles.Name = "cmFiles";
            this.cmFiles.Opening += new System.ComponentModel.CancelEventHandler(this.cmFiles_Opening);
            // 
            // cmSelectAll
            // 
            this.cmSelectAll.Name = "cmSelectAll";
            resources.ApplyResources(this.cmSelectAll, "cmSelectAll");
            this.cmSelectAll.Click += new System.EventHandler(this.cmOpenInOptimizedMode_Click);
            // 
            // cmUnselectAll
            // 
            this.cmUnselectAll.Name = "cmUnselectAll";
            resources.ApplyResources(this.cmUnselectAll, "cmUnselectAll");
            this.cmUnselectAll.Click += new System.EventHandler(this.cmUnselectAll_Click);
            // 
            // cmFilesEnableLiveProtect
            // 
            this.cmFilesEnableLiveProtect.Name = "cmFilesEnableLiveProtect";
            resources.ApplyResources(this.cmFilesEnableLiveProtect, "cmFilesEnableLiveProtect");
            this.cmFilesEnableLiveProtect.Click += new System.EventHandler(this.cmFolderEnableLiveProtect_Click_1);
            // 
            // cmFilesDisableLiveProtect
            // 
            this.cmFilesDisableLiveProtect.Name = "cmFilesDisableLiveProtect";
            resources.ApplyResources(this.cmFilesDisableLiveProtect, "cmFilesDisableLiveProtect");
            this.cmFilesDisableLiveProtect.Click += new System.EventHandler(this.cmFolderEnableLiveProtect_Click);
            // 
            // cmSeparator
            // 
            this.cmSeparator.Name = "cmSeparator";
            resources.ApplyResources(this.cmSeparator, "cmSeparator");
            // 
            // cmExclude
            // 
            this.cmExclude.Name = "cmExclude";
            resources.ApplyResources(this.cmExclude, "cmExclude");
            this.cmExclude.Click += new System.EventHandler(this.cmExclude_Click);
            // 
            // cmSelectedItems
            // 
            this.cmSelectedItems.Name = "cmSelectedItems";
            resources.ApplyResources(this.cmSelectedItems, "cmSelectedItems");
            // 
            // cmTreeEnableLiveProtect
            // 
            this.cmTreeEnableLiveProtect.Name = "cmTreeEnableLiveProtect";
            resources.ApplyResources(this.cmTreeEnableLiveProtect, "cmTreeEnableLiveProtect");
            this.cmTreeEnableLiveProtect.Click += new System.EventHandler(this.cmEnableLiveProtect_Click);
            // 
            // cmTreeDisableLiveProtect
            // 
            this.cmTreeDisableLiveProtect.Name = "cmTreeDisableLiveProtect";
            resources.ApplyResources(this.cmTreeDisableLiveProtect, "cmTreeDisableLiveProtect");
            this.cmTreeDisableLiveProtect.Click += new System.EventHandler(this.cmDisableLiveProtect_Click);
            // 
            // BackupTree
            // 
            this.AllowDrop = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelFiles);
            this.Controls.Add(this.splitter);
            this.Controls.Add(this.panelTree);
            this.Name = "BackupTree";
            this.panelTree.ResumeLayout(false);
            this.cmTree.ResumeLayout(false);
            this.panelFiles.ResumeLayout(false);
            this.cmFiles.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}

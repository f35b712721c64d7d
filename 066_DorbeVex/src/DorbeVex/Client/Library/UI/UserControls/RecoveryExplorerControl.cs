/*
 * A two-pane explorer over recovery storage, backed by the Explorer passed in. The left tree shows
 * container nodes and the right list, in virtual mode, shows the children of the selected tree
 * node. Exploring runs Explorer.Explore or ExploreContainers through a thread-pool delegate, then
 * calls PopulateTreeNode and PopulateFilesView on the UI thread; nodesInProgress, locked by sync,
 * admits one load per node at a time. Recover and Delete act on the selectedNodes cache, which
 * SelectedNodes refills from whichever pane has focus. Recovery collects files in the background
 * behind a wait box, then runs executeAction on the UI thread.
 */
namespace DorbeVex.Client.Library.UI.UserControls
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;
    using DorbeVex.Client.Library.Core;
    using DorbeVex.Client.Library.Core.Delete;
    using DorbeVex.Client.Library.Core.Enumerators;
    using DorbeVex.Client.Library.Core.FileSystem;
    using DorbeVex.Client.Library.Core.Recovery;
    using DorbeVex.Client.Library.UI.Controls;
    using DorbeVex.Client.Library.UI.Tools;
    using DorbeVex.Common;
    using DorbeVex.Library.Core;
    using Directory = DorbeVex.Library.Core.Directory;
    using File = DorbeVex.Library.Core.File;

    public class RecoveryExplorerControl : UserControl
    {
        /// <summary>
        /// Supplies the nodes, the navigation history behind CanGoBack, CanGoForward and
        /// CanLevelUp, and the Storage root that a null tree node stands for.
        /// </summary>
        private readonly Explorer explorer;

        private DelegateCommand cmdDelete;
        private DelegateCommand cmdGoBack;
        private DelegateCommand cmdGoForward;
        private DelegateCommand cmdLevelUp;
        private DelegateCommand cmdRecover;

        /// <summary>
        /// Run by EndCollectFiles on the UI thread with the collected files; RecoverSelected sets
        /// it to Recover before collection starts.
        /// </summary>
        private Action<List<Node>> executeAction;
        /// <summary>
        /// Set from the recovery dialog in RecoverSelected and read later by Recover, after the
        /// background collection has finished.
        /// </summary>
        private bool includeOriginalPath;
        /// <summary>
        /// Recorded on mouse down; the tree's right-click handler uses it to find the node under
        /// the cursor.
        /// </summary>
        private Point mouseLocation;
        private string recoveryPath;
        private WaitBox waitBox;

        // cache
        private List<Node> selectedNodes;

        /// <summary>
        /// Backing array for the virtual list: list index i shows listViewExplorerNodes[i], so
        /// sorting this array in place reorders the rows. It is null when no directory is shown.
        /// </summary>
        private Node[] listViewExplorerNodes;

        /// <summary>
        /// Built ListViewItems keyed by node, so rows stay valid after a re-sort; PopulateFilesView
        /// makes a new one with capacity 1000 for each directory shown.
        /// </summary>
        private CircularDictionary<Node, ListViewItem> listViewCache;

        private IContainer components;
        private SListView sListViewExplorer;
        private ColumnHeader chName;
        private ColumnHeader chSize;
        private ColumnHeader chType;
        private STreeView sTreeViewExplorer;
        private Splitter splitter;
        private ContextMenuStrip ctxMenu;
        private ToolStripMenuItem ctxMenu_recover;
        private ToolStripMenuItem ctxMenu_delete;
        private SColumnHeader chDate;
        private ComboBox comboVersions;

        /// <summary>
        /// A series of commands we want to refresh anytime the directory
        /// state changes.
        /// </summary>
        private readonly IList<DelegateCommand> commands = new List<DelegateCommand>();

        /// <summary>
        /// Key and text of the placeholder child that gives an unloaded tree node an expand glyph;
        /// a fresh GUID cannot equal a node path, which is the key of every real tree node.
        /// </summary>
        private readonly string fakeNodeKey = Guid.NewGuid().ToString();
        /// <summary>
        /// Nodes whose explore is running; only the keys matter. Read and written under sync
        /// because ExploreDone removes entries from a pool thread.
        /// </summary>
        private readonly Dictionary<Node, string> nodesInProgress = new Dictionary<Node, string>();
        private readonly object sync = new object();

        /// <summary>
        /// Wires the designer controls, gives the menu icons a transparent white, shares one small
        /// image list between both panes, and hooks focus and selection events to RefreshCommands
        /// so each command re-checks whether it can run.
        /// </summary>
        public RecoveryExplorerControl(Explorer explorer)
        {
            Guard.AgainstNull(explorer, "explorer");

            this.explorer = explorer;
            this.InitializeComponent();

            // Icons
            Bitmap bitmap = ImageResource.MenuRecover.ToBitmap();
            bitmap.MakeTransparent(Color.White);

            Bitmap bitmap1 = ImageResource.MenuDelete.ToBitmap();
            bitmap1.MakeTransparent(Color.White);

            this.ctxMenu_recover.Image = bitmap;
            this.ctxMenu_delete.Image = bitmap1;

            this.sTreeViewExplorer.ImageList = ImagesProvider.Instance.ImagesSmall;
            this.sListViewExplorer.SmallImageList = ImagesProvider.Instance.ImagesSmall;

            this.sTreeViewExplorer.GotFocus += this.Handle_RefreshCommands;
            this.sTreeViewExplorer.AfterSelect += this.Handle_RefreshCommands;
            this.sListViewExplorer.VirtualItemsSelectionRangeChanged += this.Handle_RefreshCommands;
            this.sListViewExplorer.SelectedIndexChanged += this.Handle_RefreshCommands;
        }

        /// <summary>
        /// Created once and registered in commands. Its can-execute predicate calls SelectedNodes,
        /// so each refresh also refills the selectedNodes cache that RecoverSelected and
        /// DeleteSelected read.
        /// </summary>
        public ICommand CmdRecover()
        {
            if (this.cmdRecover == null)
            {
                this.cmdRecover = new DelegateCommand(this.RecoverSelected, () => this.SelectedNodes().Count > 0);
                this.commands.Add(this.cmdRecover);
            }

            return this.cmdRecover;
        }

        public ICommand CmdDelete()
        {
            if (this.cmdDelete == null)
            {
                this.cmdDelete = new DelegateCommand(this.DeleteSelected, () => this.SelectedNodes().Count > 0);
                this.commands.Add(this.cmdDelete);
            }

            return this.cmdDelete;
        }

        public ICommand CmdLevelUp()
        {
            if (this.cmdLevelUp == null)
            {
                // Enabled state comes straight from the explorer's history, so RefreshCommands
                // must run after each navigation for the buttons to follow it.
                this.cmdLevelUp = new DelegateCommand(this.LevelUp, () => this.explorer.CanLevelUp);
                this.commands.Add(this.cmdLevelUp);
            }

            return this.cmdLevelUp;
        }

        public ICommand CmdGoBack()
        {
            if (this.cmdGoBack == null)
            {
                // GoBack returns a bool, so it is wrapped in a lambda that discards the result.
                this.cmdGoBack = new DelegateCommand(() => this.GoBack(), () => this.explorer.CanGoBack);
                this.commands.Add(this.cmdGoBack);
            }

            return this.cmdGoBack;
        }

        public ICommand CmdGoForward()
        {
            if (this.cmdGoForward == null)
            {
                this.cmdGoForward = new DelegateCommand(() => this.GoForward(), () => this.explorer.CanGoForward);
                this.commands.Add(this.cmdGoForward);
            }

            return this.cmdGoForward;
        }

        /// <summary>
        /// A null tree node resolves to explorer.Storage, and the containers-only load fills the
        /// top level of the tree.
        /// </summary>
        public void ExploreRoot()
        {
            this.Explore((TreeNode)null, true);
        }
        /// <summary>
        /// Resets the explorer and empties both panes without reloading; the tree stays empty until
        /// Explore runs again, for example through ExploreRoot.
        /// </summary>
        public void RefreshExplorer()
        {
            this.explorer.Refresh();
            this.listViewExplorerNodes = null;

            this.sListViewExplorer.VirtualListSize = 0;
            using (new LayoutUpdater(this.sTreeViewExplorer))
            {
                this.sTreeViewExplorer.Nodes.Clear();
            }

            using (new LayoutUpdater(this.sListViewExplorer))
            {
                this.sListViewExplorer.Items.Clear();
            }
        }
        
        /// <summary>
        /// Does nothing when the view is unchanged; otherwise switches it inside a LayoutUpdater,
        /// as the other bulk changes here do.
        /// </summary>
        public void View(View view)
        {
            if (this.sListViewExplorer.View == view)
            {
                return;
            }

            using (new LayoutUpdater(this.sListViewExplorer))
            {
                this.sListViewExplorer.View = view;
            }
        }

        public bool ShowTree
        {
            get
            {
                return this.sTreeViewExplorer.Visible;
            }

            // Hiding the tree changes the control's layout, so the change is wrapped in a
            // LayoutUpdater on the whole control.
            set
            {
                if (this.sTreeViewExplorer.Visible == value)
                {
                    return;
                }

                using (new LayoutUpdater(this))
                {
                    this.sTreeViewExplorer.Visible = value;
                }
            }
        }

        private void Handle_RefreshCommands(object sender, EventArgs e)
        {
            this.RefreshCommands();
        }

        /// <summary>
        /// Acts on the first selected row only. A non-container node is recovered at once. A
        /// container node is opened by selecting its tree node, which raises AfterSelect and so
        /// Explore.
        /// </summary>
        private void Handler_listViewExplorer_DoubleClickOrEnter(object sender, EventArgs e)
        {
            if (this.sListViewExplorer.SelectedIndices.Count == 0)
            {
                return;
            }

            Node node = this.listViewExplorerNodes[this.sListViewExplorer.SelectedIndices[0]];
            if (typeof(ContainerNode).IsAssignableFrom(node.GetType()) == false)
            {
                // Clicking a row that was already selected refreshes no command, so the cache
                // that RecoverSelected reads is refilled from the focused list here.
                this.SelectedNodes();
                this.RecoverSelected();
                return;
            }

            // Relies on the tree holding a node keyed by this path; PopulateTreeNodeRecursively
            // adds each container child under its Path key.
            this.sTreeViewExplorer.SelectedNode = this.sTreeViewExplorer.Nodes.Find(node.Path, true)[0];
        }

        /// <summary>
        /// The placeholder is removed before loading, so only real child nodes remain once
        /// PopulateTreeNode fills and expands this node.
        /// </summary>
        private void Handler_treeViewExplorer_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            e.Node.Nodes.RemoveByKey(this.fakeNodeKey);
            this.Explore(e.Node, true);
        }

        /// <summary>
        /// A selection loads files as well as containers, because PopulateFilesView needs the
        /// node's full children for the list.
        /// </summary>
        private void Handler_treeViewExplorer_AfterSelect(object sender, TreeViewEventArgs e)
        {
            this.Explore(e.Node);
        }

        private void Handler_listViewExplorer_MouseDown(object sender, MouseEventArgs e)
        {
            this.mouseLocation = e.Location;
        }

        /// <summary>
        /// Opens the version picker only for File rows and only in the column tagged "Version" (the
        /// Date Modified column). The combo is filled with the file's versions and preselects the
        /// current one; editDone applies the choice.
        /// </summary>
        private void listViewExplorer_SubItemClicked(object sender, SubItemEventArgs e)
        {
            ListViewItem listViewItem = e.ListViewItem;
            if (listViewItem.Tag.GetType() != typeof(File))
            {
                return;
            }

            if ((string)this.sListViewExplorer.Columns[e.SubItemIndex].Tag != "Version")
            {
                return;
            }

            var file = (File)listViewItem.Tag;
            
            this.comboVersions.Tag = listViewItem;
            this.comboVersions.Items.Clear();
            NodeVersion[] versions = file.Versions;
            this.comboVersions.Items.AddRange(versions);

            for (int i = 0; i < versions.Length; i++)
            {
                if (versions[i].Equals(file.CurrentVersion))
                {
                    this.comboVersions.SelectedIndex = i;
                    this.comboVersions.SelectedItem = this.comboVersions.Items[i];
                    break;
                }
            }

            // No version equalled CurrentVersion, so the first entry is selected instead.
            if (this.comboVersions.SelectedIndex == -1)
            {
                this.comboVersions.SelectedIndex = 0;
                this.comboVersions.SelectedItem = this.comboVersions.Items[0];
            }
            
            this.sListViewExplorer.EditSubItem(e.SubItemIndex, e.ListViewItem, this.comboVersions, new Action<SubItemEndEditingEventArgs>(this.editDone));
        }

        /// <summary>
        /// On commit, makes the chosen version current and rewrites the Size, Version and Type
        /// cells by sub-item name. The edited item stays in listViewCache, so the new text persists
        /// while it is cached, and Recover later uses this version's ID.
        /// </summary>
        private void editDone(SubItemEndEditingEventArgs obj)
        {
            if (obj.Cancel)
            {
                return;
            }

            ComboBox cb = (ComboBox)obj.EditingControl;
            ListViewItem listViewItem = obj.ListViewItem;
            var file = (File)listViewItem.Tag;

            file.CurrentVersion = (NodeVersion)cb.SelectedItem;
            listViewItem.SubItems["Size"].Text = file.CurrentVersion.SizeString();
            listViewItem.SubItems["Version"].Text = file.CurrentVersion.DateTime.ToString(Thread.CurrentThread.CurrentUICulture);
            listViewItem.SubItems["Type"].Text = FileInfoService.GetFileTypeByExtension(file.DotExtension);
        }

        /// <summary>
        /// Rebuilds the cache from whichever pane has focus: the tree's selected node, or each
        /// selected list index mapped through listViewExplorerNodes. When neither pane has focus,
        /// the list is empty.
        /// </summary>
        private List<Node> SelectedNodes()
        {
            this.selectedNodes = new List<Node>();

            if (this.sTreeViewExplorer.Focused && this.sTreeViewExplorer.SelectedNode != null)
            {
                this.selectedNodes.Add((Node)this.sTreeViewExplorer.SelectedNode.Tag);
            }

            if (this.sListViewExplorer.Focused && this.sListViewExplorer.SelectedIndices.Count > 0)
            {
                foreach (int index in this.sListViewExplorer.SelectedIndices)
                {
                    this.selectedNodes.Add(this.listViewExplorerNodes[index]);
                }
            }

            return this.selectedNodes;
        }

        private void Handler_listViewExplorer_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter goes through the same path as a double-click.
            if (e.KeyData == Keys.Return)
            {
                this.Handler_listViewExplorer_DoubleClickOrEnter(sender, e);
            }
        }

        /// <summary>
        /// The column's Tag picks the comparison, and an unknown tag leaves the order unchanged. A
        /// node with a null CurrentVersion sorts as size 0 or DateTime.MinValue; for example,
        /// descending sizes 5, null, 9 become 9, 5, null.
        /// </summary>
        private void ListViewExplorerSortDirectionChange(object sender, SortDirectionChangeEventArgs e)
        {
            if (this.listViewExplorerNodes == null)
            {
                return;
            }

            string columnName = this.sListViewExplorer.Columns[e.Column].Tag.ToString();

            Comparison<Node> comparison = null;
            switch (columnName)
            {
                case "Name":
                    comparison = e.SortOrder == SortOrder.Ascending ?
                        new Comparison<Node>((f1, f2) => f1.Name.CompareTo(f2.Name)) :
                        new Comparison<Node>((f1, f2) => f2.Name.CompareTo(f1.Name));
                    break;
                case "Size":
                    comparison = e.SortOrder == SortOrder.Ascending ?
                        new Comparison<Node>((f1, f2) => (f1.CurrentVersion == null ? 0ul : f1.CurrentVersion.Size).CompareTo(f2.CurrentVersion == null ? 0ul : f2.CurrentVersion.Size)) :
                        new Comparison<Node>((f1, f2) => (f2.CurrentVersion == null ? 0ul : f2.CurrentVersion.Size).CompareTo(f1.CurrentVersion == null ? 0ul : f1.CurrentVersion.Size));
                    break;
                case "Type":
                    comparison = e.SortOrder == SortOrder.Ascending ?
                        new Comparison<Node>((f1, f2) => f1.DotExtension.CompareTo(f2.DotExtension)) :
                        new Comparison<Node>((f1, f2) => f2.DotExtension.CompareTo(f1.DotExtension));
                    break;
                case "Version":
                    comparison = e.SortOrder == SortOrder.Ascending ?
                        new Comparison<Node>((f1, f2) => (f1.CurrentVersion == null ? DateTime.MinValue : f1.CurrentVersion.DateTime).CompareTo(f2.CurrentVersion == null ? DateTime.MinValue : f2.CurrentVersion.DateTime)) :
                        new Comparison<Node>((f1, f2) => (f2.CurrentVersion == null ? DateTime.MinValue : f2.CurrentVersion.DateTime).CompareTo(f1.CurrentVersion == null ? DateTime.MinValue : f1.CurrentVersion.DateTime));
                    break;
            }

            if (comparison != null)
            {
                // Sorting the backing array and redrawing is enough: cached items are keyed by
                // node, not by index, so they follow their nodes.
                Array.Sort(this.listViewExplorerNodes, comparison);
                this.sListViewExplorer.Refresh();
            }
        }

        /// <summary>
        /// A right click first selects the node under the cursor so the context menu acts on it;
        /// the selection also raises AfterSelect and explores that node.
        /// </summary>
        private void Handler_treeViewExplorer_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                this.mouseLocation = e.Location;
                TreeNode node = this.sTreeViewExplorer.GetNodeAt(this.mouseLocation);
                if (node != null)
                {
                    this.sTreeViewExplorer.SelectedNode = node;
                }
            }
        }

        /// <summary>
        /// Reads the cached selection without rebuilding it. A System node contributes each child's
        /// path and a Directory or Volume its own path, each relative to its root: Name.Length + 2
        /// characters are cut, so a root named "Alpha" leaves Substring(7). Any other node
        /// contributes the file IDs of all its versions.
        /// </summary>
        private void DeleteSelected()
        {
            List<Node> nodes = this.selectedNodes;
            if (nodes.Count == 0)
            {
                return;
            }
            
            StringCollectionCollection stringCollectionCol = new StringCollectionCollection();
            List<string> nodesForDelete = new List<string>();
            string selectedFolderNodeName = string.Empty;
            foreach (Node currentNode in nodes)
            {
                if (currentNode is DorbeVex.Library.Core.System)
                {
                    foreach (Node node in currentNode.Children)
                    {
                        nodesForDelete.Add(node.Path.Substring(currentNode.Name.Length + 2));
                        selectedFolderNodeName = currentNode.Name;
                    }
                }
                else if (currentNode is Directory || currentNode is Volume)
                {
                    var rootNode = currentNode.TopParent(1);
                    nodesForDelete.Add(currentNode.Path.Substring(rootNode.Name.Length + 2));
                    // When several folders are selected, only the root name from the last one
                    // processed is passed on.
                    selectedFolderNodeName = rootNode.Name;
                }
                else
                {
                    var namesCollection = new StringCollection();
                    foreach (NodeVersion version in currentNode.Versions)
                    {
                        namesCollection.Add(version.FDLIST_FileID);
                    }

                    stringCollectionCol.Add(namesCollection);
                }
            }

            Form parentFrm = (Form)this.TopLevelControl;
            // Any folder path selects the combined files-and-folders delete; otherwise only files
            // are deleted. A false return leaves the views untouched.
            if (nodesForDelete.Count > 0)
            {
                if (!FrmDelete.DeleteFilesAndFolders(parentFrm, stringCollectionCol, nodesForDelete, selectedFolderNodeName))
                {
                    return;
                }
            }
            else
            {
                if (!FrmDelete.DeleteFiles(parentFrm, stringCollectionCol))
                {
                    return;
                }
            }
            
            // Refreshes around the first selected node's parent. When exactly one tree node
            // matches its path, only that node's children are cleared; otherwise the whole tree is
            // cleared and Explore(null) reloads from the storage root.
            Node parent = this.selectedNodes[0].Parent;
            this.explorer.Refresh(parent);

            TreeNode movedTreeNode = null;
            TreeNodeCollection itemsToClear = this.sTreeViewExplorer.Nodes;

            TreeNode[] nodesOfChildren = this.sTreeViewExplorer.Nodes.Find(parent.Path, true);
            if (nodesOfChildren.Length == 1)
            {
                movedTreeNode = nodesOfChildren[0];
                itemsToClear = movedTreeNode.Nodes;
            }

            using (new LayoutUpdater(this.sTreeViewExplorer))
            {
                itemsToClear.Clear();
            }

            // History is refreshed before re-exploring so the navigation commands reflect the
            // rebuilt nodes.
            this.explorer.RefreshHistory();
            this.Explore(movedTreeNode);
        }

        /// <summary>
        /// The dialog comes before the selection check, so cancelling it or having nothing selected
        /// both return without work.
        /// </summary>
        private void RecoverSelected()
        {
            using (FrmRecoveryPath frmRecover = new FrmRecoveryPath())
            {
                frmRecover.Icon = ImageResource.ApplicationIcon;
                if (frmRecover.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                this.recoveryPath = frmRecover.RecoveryPath;
                this.includeOriginalPath = frmRecover.OriginalPathInclude;
            }

            // An empty path, or the default "Recover" folder under the startup path, is replaced
            // by the configured recovery folder.
            if (string.IsNullOrEmpty(this.recoveryPath) || this.recoveryPath == Path.Combine(Application.StartupPath, "Recover"))
            {
                this.recoveryPath = ApplicationSettings.RecoveryFolder;
            }

            if (this.selectedNodes.Count == 0)
            {
                return;
            }

            this.waitBox = WaitBox.ShowBox("Please wait until operation complete...", this, this.Parent);
            Func<List<Node>, List<Node>> asyncAction = this.BeginCollectFiles;
            this.executeAction = this.Recover;
            // The delegate is passed as its own async state so EndCollectFiles can call EndInvoke
            // on the same instance.
            asyncAction.BeginInvoke(this.selectedNodes, this.EndCollectFiles, asyncAction);
        }

        /// <summary>
        /// Recovers the current version of each file, which is the one picked in the version combo
        /// when the user changed it.
        /// </summary>
        private void Recover(List<Node> files)
        {
            var versions = files.ConvertAll(f => f.CurrentVersion.FDLIST_FileID_DeltaID);
            RecoverStarter.RecoverFiles(Global.Account, versions, this.recoveryPath, this.includeOriginalPath);
        }

        /// <summary>
        /// Runs on a pool thread. A NodeSeparator walks each selected node, and its Files list is
        /// the result handed to EndCollectFiles.
        /// </summary>
        private List<Node> BeginCollectFiles(List<Node> nodes)
        {
            var nodeSeparator = new NodeSeparator(this.explorer);
            foreach (var node in nodes)
            {
                node.EnumerateWith(nodeSeparator);
            }

            return nodeSeparator.Files;
        }

        /// <summary>
        /// Runs on the thread pool. The wait box is disposed whether collection succeeds or fails.
        /// A failure is logged and nothing is run, as ExploreDone does; otherwise executeAction is
        /// then run on the UI thread through Invoke.
        /// </summary>
        private void EndCollectFiles(IAsyncResult result)
        {
            IList<Node> nodes;
            try
            {
                var func = (Func<List<Node>, List<Node>>)result.AsyncState;
                nodes = func.EndInvoke(result);
            }
            catch (Exception ex)
            {
                SysLog.Error(ex, "Error while collecting files");
                return;
            }
            finally
            {
                this.waitBox.Dispose();
            }

            this.Invoke(this.executeAction, nodes);
        }

        private void ctxMenu_recover_Click(object sender, EventArgs e)
        {
            this.RecoverSelected();
        }

        private void ctxMenu_delete_Click(object sender, EventArgs e)
        {
            this.DeleteSelected();
        }

        /// <summary>
        /// Same focus rule as SelectedNodes. The menu is cancelled unless the focused control has a
        /// selection. The selectedNodes cache that the menu's Recover and Delete read is refilled
        /// first, since focus moving to the list refreshes no command.
        /// </summary>
        private void ctxMenu_Opening(object sender, CancelEventArgs e)
        {
            this.SelectedNodes();
            if (this.sTreeViewExplorer.Focused && this.sTreeViewExplorer.SelectedNode != null)
            {
                return;
            }

            if (this.sListViewExplorer.Focused && this.sListViewExplorer.SelectedIndices.Count > 0)
            {
                return;
            }

            e.Cancel = true;
        }

        /// <summary>
        /// Returns whether further back steps remain after this one. RefreshView then syncs the
        /// panes to the new current node.
        /// </summary>
        private bool GoBack()
        {
            if (!this.explorer.CanGoBack)
            {
                return false;
            }

            this.explorer.GoBack();
            this.RefreshView(this.explorer.CurrentNode);

            return this.explorer.CanGoBack;
        }

        private bool GoForward()
        {
            if (!this.explorer.CanGoForward)
            {
                return false;
            }

            this.explorer.GoForward();
            this.RefreshView(this.explorer.CurrentNode);

            return this.explorer.CanGoForward;
        }

        private void LevelUp()
        {
            this.explorer.LevelUp();
            this.RefreshView(this.explorer.CurrentNode);
        }

        /// <summary>
        /// At the storage root there is no tree node to select, so the tree collapses, the list
        /// empties and commands refresh on the UI thread. Any other node is selected by path, which
        /// raises AfterSelect and explores it.
        /// </summary>
        private void RefreshView(Node currentNode)
        {
            if (currentNode == this.explorer.Storage)
            {
                using (new LayoutUpdater(this.sTreeViewExplorer))
                {
                    this.sTreeViewExplorer.CollapseAll();
                }

                using (new LayoutUpdater(this.sListViewExplorer))
                {
                    this.sListViewExplorer.Items.Clear();
                }

                // Refresh commands.
                if (this.InvokeRequired)
                {
                    this.Invoke(new Action(this.RefreshCommands));
                    return;
                }

                this.RefreshCommands();
                return;
            }

            // Relies on a tree node keyed by this path already existing, as in the double-click
            // handler.
            this.sTreeViewExplorer.SelectedNode = this.sTreeViewExplorer.Nodes.Find(currentNode.Path, true)[0];
        }

        private void treeViewExplorer_KeyDown(object sender, KeyEventArgs e)
        {
            // F5 only clears the panes; nothing reloads until the next explore.
            if (e.KeyData == Keys.F5)
            {
                this.RefreshExplorer();
            }
        }

        /// <summary>
        /// Carries a background explore's result to the UI thread: the tree node, null for the
        /// root, and whether only containers were loaded, which decides whether PopulateTreeNode
        /// expands it.
        /// </summary>
        private class PopulatedTreeNode
        {
            private readonly TreeNode node;
            private readonly bool populatedOnlyWithContainers;

            public PopulatedTreeNode(TreeNode node, bool populatedOnlyWithContainers)
            {
                this.node = node;
                this.populatedOnlyWithContainers = populatedOnlyWithContainers;
            }

            public TreeNode Node { get { return this.node; } }

            public bool PopulatedOnlyWithContainers { get { return this.populatedOnlyWithContainers; } }
        }

        /// <summary>
        /// Raise can executechanged events on each command.
        /// </summary>
        private void RefreshCommands()
        {
            foreach (var command in this.commands)
            {
                command.InvokeRefreshRequried(EventArgs.Empty);
            }
        }

        private void Explore(TreeNode treeNode)
        {
            this.Explore(treeNode, false);
        }

        /// <summary>
        /// A second request for a node already loading is dropped, not queued. The lambda captures
        /// treeNode so ExploreDone releases the same key that was added here.
        /// </summary>
        private void Explore(TreeNode treeNode, bool onlyContainers)
        {
            var node = treeNode == null ? this.explorer.Storage : (Node)treeNode.Tag;

            lock (this.sync)
            {
                if (this.nodesInProgress.ContainsKey(node))
                {
                    return;
                }

                this.nodesInProgress.Add(node, node.Name);
            }

            Func<TreeNode, bool, PopulatedTreeNode> action = this.ExploreStart;
            action.BeginInvoke(treeNode, onlyContainers, asyncResult => this.ExploreDone(asyncResult, treeNode), action);

            // Set after the async call starts; SetDefaultCursors restores the default cursor only
            // once no explore remains in progress.
            this.sTreeViewExplorer.Cursor = Cursors.WaitCursor;
            this.sListViewExplorer.Cursor = Cursors.WaitCursor;
        }

        private PopulatedTreeNode ExploreStart(TreeNode treeNode, bool onlyContainers)
        {
            var node = treeNode == null ? this.explorer.Storage : (Node)treeNode.Tag;

            if (onlyContainers)
            {
                this.explorer.ExploreContainers(node);
            }
            else
            {
                this.explorer.Explore(node);
            }

            return new PopulatedTreeNode(treeNode, onlyContainers);
        }

        /// <summary>
        /// Called on a pool thread. Tree and list are filled through Invoke; a failure is logged.
        /// The finally block runs on success as well, clearing the in-progress mark, then restoring
        /// cursors and refreshing commands on the UI thread.
        /// </summary>
        private void ExploreDone(IAsyncResult asyncResult, TreeNode treeNode)
        {
            PopulatedTreeNode result = null;

            try
            {
                var func = (Func<TreeNode, bool, PopulatedTreeNode>)asyncResult.AsyncState;
                result = func.EndInvoke(asyncResult);

                if (this.InvokeRequired)
                {
                    this.Invoke(new Action<PopulatedTreeNode>(this.PopulateTreeNode), result);
                    this.Invoke(new Action<TreeNode>(this.PopulateFilesView), result.Node);

                    return;
                }

                this.PopulateTreeNode(result);
                this.PopulateFilesView(result.Node);
            }
            catch (Exception ex)
            {
                SysLog.Error(ex, "Explore failed for [{0}]", treeNode == null ? "SystemsRootNode" : ((Node)treeNode.Tag).Path);
                return;
            }
            finally
            {
                Node node;

                // Finally remove item from "in progress" list.
                lock (this.sync)
                {
                    // The key is resolved exactly as Explore resolved it, so the same entry is
                    // removed.
                    node = treeNode == null ? this.explorer.Storage : (Node)treeNode.Tag;
                    this.nodesInProgress.Remove(node);
                }

                this.Invoke(new MethodInvoker(this.SetDefaultCursors));

                // Refresh commands.
                this.Invoke(new Action(this.RefreshCommands));
            }
        }

        /// <summary>
        /// With overlapping loads, the wait cursor stays until the last one ends.
        /// </summary>
        private void SetDefaultCursors()
        {
            if (this.nodesInProgress.Count == 0)
            {
                this.sTreeViewExplorer.Cursor = Cursors.Default;
                this.sListViewExplorer.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Drops a result whose node is no longer selected, so a slow load cannot overwrite the
        /// list the user moved to. The children are sorted by extension and a fresh cache is made;
        /// a null tree node (the root) shows an empty list.
        /// </summary>
        private void PopulateFilesView(TreeNode treeNode)
        {
            if (treeNode != null)
            {
                if (this.sTreeViewExplorer.SelectedNode != treeNode)
                {
                    return;
                }

                var directory = (Node)treeNode.Tag;

                this.listViewExplorerNodes = directory.Children;
                Array.Sort(this.listViewExplorerNodes, (f1, f2) => f1.DotExtension.CompareTo(f2.DotExtension));
                this.listViewCache = new CircularDictionary<Node, ListViewItem>(1000);
            }
            else
            {
                this.listViewExplorerNodes = null;
            }

            using (new LayoutUpdater(this.sListViewExplorer))
            {
                this.sListViewExplorer.Items.Clear();
                // Setting VirtualListSize makes the list ask RetrieveVirtualItem for rows 0 to
                // Length - 1.
                this.sListViewExplorer.VirtualListSize = this.listViewExplorerNodes == null ? 0 : this.listViewExplorerNodes.Length;
                this.sListViewExplorer.Refresh();
            }
        }

        /// <summary>
        /// The root fills the tree's top-level collection and returns before touching a
        /// placeholder. Other nodes lose their placeholder and are expanded only after a
        /// containers-only load, which is the BeforeExpand path.
        /// </summary>
        private void PopulateTreeNode(PopulatedTreeNode populatedTreeNode)
        {
            using (new LayoutUpdater(this.sTreeViewExplorer))
            {
                Node directory;
                TreeNodeCollection nodes;

                TreeNode treeNode = populatedTreeNode.Node;
                if (treeNode != null)
                {
                    directory = (Node)treeNode.Tag;
                    nodes = treeNode.Nodes;
                }
                else
                {
                    directory = this.explorer.Storage;
                    nodes = this.sTreeViewExplorer.Nodes;
                }

                this.PopulateTreeNodeRecursively(directory, nodes);

                if (treeNode == null)
                {
                    return;
                }

                treeNode.Nodes.RemoveByKey(this.fakeNodeKey);
                if (populatedTreeNode.PopulatedOnlyWithContainers)
                {
                    treeNode.Expand();
                }
            }
        }

        /// <summary>
        /// Adds only container children not already present under their Path key, so repeated loads
        /// do not duplicate nodes. A child already in storage is filled recursively; otherwise it
        /// gets a placeholder and loads on first expand.
        /// </summary>
        private void PopulateTreeNodeRecursively(Node node, TreeNodeCollection treeNodes)
        {
            foreach (Node childNode in node.Children)
            {
                if (typeof(ContainerNode).IsAssignableFrom(childNode.GetType()) && !treeNodes.ContainsKey(childNode.Path))
                {
                    TreeNode treeNode = treeNodes.Add(childNode.Path, childNode.Name);
                    
                    int imageIndex = ImagesProvider.Instance.GetImageIndex(childNode);
                    treeNode.ImageIndex = imageIndex;
                    treeNode.SelectedImageIndex = imageIndex;
                    treeNode.Tag = childNode;

                    if (this.explorer.Storage.Exists(childNode))
                    {
                        this.PopulateTreeNodeRecursively(childNode, treeNode.Nodes);
                    }
                    else
                    {
                        treeNode.Nodes.Add(this.fakeNodeKey, this.fakeNodeKey);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a row only on a cache miss. With no backing array, e.Item is left unset.
        /// </summary>
        private void listViewExplorer_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            if (this.listViewExplorerNodes == null)
            {
                return;
            }

            Node node = this.listViewExplorerNodes[e.ItemIndex];
            ListViewItem item;
            if (!this.listViewCache.TryGetValue(node, out item))
            {
                item = this.ToListViewItem(node);
                this.listViewCache.Add(node, item);
            }

            e.Item = item;
        }

        /// <summary>
        /// Non-file nodes get empty Size, Version and Type cells. Naming the sub-items lets
        /// editDone update them by name, and the date uses the UI thread's culture.
        /// </summary>
        private ListViewItem ToListViewItem(Node node)
        {
            int imageIndex = ImagesProvider.Instance.GetImageIndex(node);

            var item = new ListViewItem(node.Name, imageIndex) { Tag = node };

            string size = string.Empty;
            string date = string.Empty;
            string type = string.Empty;

            var file = node as File;
            if (file != null)
            {
                size = file.CurrentVersion.SizeString();
                date = file.CurrentVersion.DateTime.ToString(Thread.CurrentThread.CurrentUICulture);
                type = FileInfoService.GetFileTypeByExtension(file.DotExtension);
            }

            item.SubItems.Add(size).Name = "Size";
            item.SubItems.Add(date).Name = "Version";
            item.SubItems.Add(type).Name = "Type";

            return item;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The list runs in virtual mode, so its rows come from RetrieveVirtualItem. Each column's
        /// Tag is the key the sort and the sub-item click compare against. Both panes share
        /// ctxMenu, and the hidden comboVersions serves as the in-place version editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.ctxMenu = new ContextMenuStrip(this.components);
            this.ctxMenu_recover = new ToolStripMenuItem();
            this.ctxMenu_delete = new ToolStripMenuItem();
            this.splitter = new Splitter();
            this.sListViewExplorer = new SListView();
            this.chName = new ColumnHeader();
            this.chSize = new ColumnHeader();
            this.chDate = new SColumnHeader();
            this.chType = new ColumnHeader();
            this.sTreeViewExplorer = new STreeView();
            this.comboVersions = new ComboBox();
            this.ctxMenu.SuspendLayout();
            this.SuspendLayout();

            // ctxMenu
            this.ctxMenu.Items.AddRange(new ToolStripItem[] { this.ctxMenu_recover, this.ctxMenu_delete });
            this.ctxMenu.Name = "ctxMenu";
            this.ctxMenu.Size = new Size(117, 48);
            this.ctxMenu.Opening += this.ctxMenu_Opening;

            // ctxMenu_recover
            this.ctxMenu_recover.Name = "ctxMenu_recover";
            this.ctxMenu_recover.Size = new Size(116, 22);
            this.ctxMenu_recover.Text = "&Recover";
            this.ctxMenu_recover.Click += this.ctxMenu_recover_Click;

            // ctxMenu_delete
            this.ctxMenu_delete.Name = "ctxMenu_delete";
            this.ctxMenu_delete.Size = new Size(116, 22);
            this.ctxMenu_delete.Text = "&Delete";
            this.ctxMenu_delete.Click += this.ctxMenu_delete_Click;

            // splitter
            this.splitter.Location = new Point(201, 0);
            this.splitter.Name = "splitter";
            this.splitter.Size = new Size(3, 407);
            this.splitter.TabIndex = 12;
            this.splitter.TabStop = false;

            // sListViewExplorer
            this.sListViewExplorer.Alignment = ListViewAlignment.SnapToGrid;
            this.sListViewExplorer.AllowColumnReorder = true;
            this.sListViewExplorer.AllowDrop = true;
            this.sListViewExplorer.BackColor = SystemColors.Window;
            this.sListViewExplorer.Columns.AddRange(new ColumnHeader[] { this.chName, this.chSize, this.chDate, this.chType });
            this.sListViewExplorer.ContextMenuStrip = this.ctxMenu;
            this.sListViewExplorer.Dock = DockStyle.Fill;
            this.sListViewExplorer.FullRowSelect = true;
            this.sListViewExplorer.Location = new Point(204, 0);
            this.sListViewExplorer.Name = "sListViewExplorer";
            this.sListViewExplorer.OwnerDraw = true;
            this.sListViewExplorer.Size = new Size(682, 407);
            this.sListViewExplorer.TabIndex = 10;
            this.sListViewExplorer.UseCompatibleStateImageBehavior = false;
            this.sListViewExplorer.View = System.Windows.Forms.View.Details;
            this.sListViewExplorer.VirtualMode = true;
            this.sListViewExplorer.SubItemClicked += this.listViewExplorer_SubItemClicked;
            this.sListViewExplorer.SortDirectionChange += this.ListViewExplorerSortDirectionChange;
            this.sListViewExplorer.DoubleClick += this.Handler_listViewExplorer_DoubleClickOrEnter;
            this.sListViewExplorer.RetrieveVirtualItem += this.listViewExplorer_RetrieveVirtualItem;
            this.sListViewExplorer.MouseDown += this.Handler_listViewExplorer_MouseDown;
            this.sListViewExplorer.KeyDown += this.Handler_listViewExplorer_KeyDown;

            // chName
            this.chName.Tag = "Name";
            this.chName.Text = "Name";
            this.chName.Width = 189;

            // chSize
            this.chSize.Tag = "Size";
            this.chSize.Text = "Size";
            this.chSize.Width = 97;

            // chDate
            this.chDate.DrawTriangle = true;
            this.chDate.Tag = "Version";
            this.chDate.Text = "Date Modified";
            this.chDate.Width = 165;

            // chType
            this.chType.Tag = "Type";
            this.chType.Text = "Type";
            this.chType.Width = 173;

            // sTreeViewExplorer
            this.sTreeViewExplorer.AllowDrop = true;
            this.sTreeViewExplorer.BackColor = Color.White;
            this.sTreeViewExplorer.ContextMenuStrip = this.ctxMenu;
            this.sTreeViewExplorer.Dock = DockStyle.Left;
            this.sTreeViewExplorer.HideSelection = false;
            this.sTreeViewExplorer.Indent = 19;
            this.sTreeViewExplorer.ItemHeight = 16;
            this.sTreeViewExplorer.Location = new Point(0, 0);
            this.sTreeViewExplorer.Name = "sTreeViewExplorer";
            this.sTreeViewExplorer.Size = new Size(201, 407);
            this.sTreeViewExplorer.TabIndex = 11;
            this.sTreeViewExplorer.BeforeExpand += this.Handler_treeViewExplorer_BeforeExpand;
            this.sTreeViewExplorer.AfterSelect += this.Handler_treeViewExplorer_AfterSelect;
            this.sTreeViewExplorer.MouseDown += this.Handler_treeViewExplorer_MouseDown;
            this.sTreeViewExplorer.KeyDown += this.treeViewExplorer_KeyDown;

            // comboVersions
            this.comboVersions.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboVersions.FlatStyle = FlatStyle.Flat;
            this.comboVersions.FormattingEnabled = true;
            this.comboVersions.IntegralHeight = false;
            this.comboVersions.Location = new Point(419, 267);
            this.comboVersions.Name = "comboVersions";
            this.comboVersions.Size = new Size(124, 21);
            this.comboVersions.TabIndex = 13;
            this.comboVersions.Visible = false;

            // RecoveryExplorerControl
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.sListViewExplorer);
            this.Controls.Add(this.comboVersions);
            this.Controls.Add(this.splitter);
            this.Controls.Add(this.sTreeViewExplorer);
            this.Name = "RecoveryExplorerControl";
            this.Size = new Size(886, 407);
            this.ctxMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}

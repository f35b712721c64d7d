/*
 * Shows a dialog where the user browses network servers, their disk shares and the folders under
 * them in a tree, and returns the chosen node as a UNC path. Each level is filled lazily: a node
 * gets a placeholder child so it can be expanded, and expanding it fetches the real children on a
 * thread-pool delegate. Worker methods never touch controls directly; every UI change goes through
 * methods that re-post themselves with BeginInvoke when InvokeRequired. Node.Tag records load
 * state: a server node is unloaded while its Tag is null, and a folder node is unloaded while its
 * Tag holds a DirectoryInfo.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using Alphaleonis.Win32.Filesystem;
using DorbeVex.Client.Library.UI.Controls;
using DorbeVex.Client.Library.UI.Tools;
using DorbeVex.Client.Library.UI.Netview;

namespace DorbeVex.Client.Library.UI.NetShareDialog
{
    /// <summary>
    /// Modal dialog; read SelectedPath after ShowDialog returns DialogResult.OK.
    /// </summary>
    public class NetShareBrowserDialog : VALSAFENForm
    {
        #region Class Variables
        /// <summary>
        /// Stays null until OK is pressed with a node selected.
        /// </summary>
        private string m_SelectedPath = null;
        private IContainer components;
        private Panel panel1;
        private Button cancelButton_;
        private Button okButton_;
        private Panel panel2;
        private STreeView shareTreeView_;
        #endregion

        #region Constructor
        public NetShareBrowserDialog()
        {
            InitializeComponent();
        }
        #endregion

        #region Properties
        public string SelectedPath
        {
            get
            {
                return m_SelectedPath;
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Shows a placeholder and a busy cursor at once, then fetches the server list off the UI
        /// thread so the form can appear without waiting on the network.
        /// </summary>
        private void NetShareBrowserDialog_Load(object sender, EventArgs e)
        {
            DisableUi();
            AddLoadingTreeNode(shareTreeView_.Nodes);

            // The delegate is also passed as the async state so the callback can call EndInvoke on
            // it.
            Action<TreeView> worker = new Action<TreeView>(shareTreeView_PopulateNetworkServers);

            // The callback runs on a pool thread; EndInvoke there rethrows anything the worker did
            // not catch, which is then shown as an error.
            worker.BeginInvoke(
                shareTreeView_,
                                delegate(IAsyncResult ar)
                                {
                                    try
                                    {
                                        var result = (Action<TreeView>)ar.AsyncState;
                                        result.EndInvoke(ar);
                                    }
                                    catch (ObjectDisposedException)
                                    {
                                        // Dialog has been closed
                                    }
                                    catch (Exception ex)
                                    {
                                        DisplayMessageBox(ex.ToString(), MessageBoxIcon.Error);
                                    }
                                },
                worker);
        }

        /// <summary>
        /// Runs on a worker thread. Any failure still repopulates the tree with an empty list,
        /// which clears the placeholder, and the finally always re-enables the buttons.
        /// </summary>
        private void shareTreeView_PopulateNetworkServers(TreeView treeView)
        {
            try
            {
                // Only the server names are kept, sorted so the tree lists them alphabetically.
                List<string> servers = NetShareCollection.GetServersAll(null).ConvertAll(m => m.sv101_name);
                servers.Sort();

                shareTreeView_PopulateTreeView(treeView, servers);
            }
            catch (Exception exception)
            {
                shareTreeView_PopulateTreeView(treeView, new List<string>());
                DisplayMessageBox(exception.Message, MessageBoxIcon.Error);
            }
            finally
            {
                // EnableUi is posted after the populate call's BeginInvoke, so the UI thread
                // rebuilds the tree before the buttons come back on.
                EnableUi();
            }
        }

        /// <summary>
        /// Rebuilds the root level from the given names; re-posts itself so it always runs on the
        /// UI thread.
        /// </summary>
        private void shareTreeView_PopulateTreeView(TreeView treeView, List<string> computerNames)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<TreeView, List<string>>(shareTreeView_PopulateTreeView), new object[] {treeView, computerNames});
                return;
            }

            // Clearing removes the placeholder added on load.
            treeView.Nodes.Clear();

            // The image list is built once, when the first non-empty server list arrives; with an
            // empty list or only empty names it stays null.
            if (treeView.ImageList == null && computerNames.Count > 0)
            {
                if (computerNames.Any(s => !string.IsNullOrEmpty(s)))
                {
                    var serverImageList = new ImageList(components)
                    {
                        ColorDepth = ColorDepth.Depth32Bit,
                        TransparentColor = Color.Transparent
                    };
                    // One icon, taken from the first non-empty server's UNC path, becomes index 0
                    // and is shared by every server node.
                    serverImageList.Images.Add(
                        Icons.IconFromFolder(
                            @"\\" + computerNames.First(s => !string.IsNullOrEmpty(s)),
                            Icons.FolderType.Closed,
                            Icons.SystemIconSize.Small));
                    treeView.ImageList = serverImageList;
                }
            }

            // Each server gets a placeholder child so the tree shows an expander before its shares
            // are known.
            foreach (string computerName in computerNames)
            {
                var serverNode = treeView.Nodes.Add(computerName, computerName);
                serverNode.ImageIndex = 0;
                serverNode.SelectedImageIndex = 0;

                AddLoadingTreeNode(serverNode.Nodes);
            }

            // Expansion handling is attached only here, so nothing loads on expand until the
            // server list is in place.
            treeView.BeforeExpand += shareTreeView_NodeExpanding;
        }

        /// <summary>
        /// Starts loading children when a node is first expanded. Nodes that are already loaded, or
        /// share nodes without a root folder, just expand with what they have.
        /// </summary>
        private void shareTreeView_NodeExpanding(object sender, TreeViewCancelEventArgs e)
        {
            TreeNode node = e.Node;

            //
            // Computer treenode?
            //
            if (node.Parent == null)
            {
                // A null Tag means this server's shares have not been fetched yet; a successful
                // fetch sets a non-null Tag so this branch is skipped afterwards.
                if (node.Tag == null)
                {
                    // Removes the placeholder before the fetch, so the node shows no children
                    // while it waits.
                    node.Nodes.Clear();

                    DisableUi();

                    // The share lookup runs on the worker thread; only the tree update is
                    // marshalled back to the UI.
                    Action<TreeNode> worker = new Action<TreeNode>(delegate(TreeNode n)
                                                                     {
                                                                         try
                                                                         {
                                                                             shareTreeView_NodePopulateComputerShares(n, NetShareCollection.GetShares(n.Text));
                                                                         }
                                                                         catch (Exception exception)
                                                                         {
                                                                             DisplayMessageBox(exception.Message, MessageBoxIcon.Information);
                                                                             // Collapsing puts a placeholder back and leaves Tag
                                                                             // null, so expanding the server again retries the
                                                                             // lookup.
                                                                             shareTreeView_CollapseNode(n);
                                                                         }
                                                                         finally
                                                                         {
                                                                             EnableUi();
                                                                         }
                                                                     });

                    worker.BeginInvoke(
                        node,
                        delegate(IAsyncResult ar)
                        {
                            try
                            {
                                var result = (Action<TreeNode>)ar.AsyncState;
                                result.EndInvoke(ar);
                            }
                            catch (ObjectDisposedException)
                            {
                                // Dialog has been closed
                            }
                            catch (Exception ex)
                            {
                                DisplayMessageBox(ex.ToString(), MessageBoxIcon.Error);
                            }
                        },
                        worker);
                }
            }
            //
            // Directory treenode?
            //
            else
            {
                // A folder or share node whose children were loaded has its Tag reset to null, so
                // it is not reloaded.
                if (node.Tag != null)
                {
                    DirectoryInfo directory = node.Tag as DirectoryInfo;
                    if (directory != null)
                    {
                        node.Nodes.Clear();

                        DisableUi();

                        Action<TreeNode> worker = new Action<TreeNode>(shareTreeView_ExpandDirectoryTreeNodeAsync);

                        worker.BeginInvoke(
                                            node,
                                            delegate(IAsyncResult ar)
                                            {
                                                try
                                                {
                                                    var result = (Action<TreeNode>)ar.AsyncState;
                                                    result.EndInvoke(ar);
                                                }
                                                catch (ObjectDisposedException)
                                                {
                                                    // Dialog has been closed
                                                }
                                                catch (Exception ex)
                                                {
                                                    DisplayMessageBox(ex.ToString(), MessageBoxIcon.Error);
                                                }
                                            },
                                           worker);
                    }
                }
            }
        }

        /// <summary>
        /// Adds one child per file-system share, then marks the server as loaded and expands it.
        /// Runs on the UI thread.
        /// </summary>
        private void shareTreeView_NodePopulateComputerShares(TreeNode node, NetShareCollection netShares)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<TreeNode, NetShareCollection>(shareTreeView_NodePopulateComputerShares), new object[] {node, netShares});
                return;
            }

            node.Nodes.Clear();

            if (netShares != null)
            {
                int imageIndex = -1;
                // Share nodes take the share name as text, so FullPath becomes server, separator,
                // share.
                foreach (NetShare share in netShares)
                {
                    //
                    // Filter out non-disk shares (i.e. printers, serial ports, etc).
                    //
                    if (share.IsFileSystem)
                    {
                        var childNode = node.Nodes.Add(share.NetName);

                        //
                        // First time shares have been displayed, retrieve shell image.
                        //
                        if (imageIndex < 0)
                        {
                            // The icon comes from the first listed share's UNC path and is
                            // appended to the existing image list. Every share from this call
                            // reuses that one index, and each server expansion appends one more
                            // icon.
                            Icon shareIcon = Icons.IconFromFolder(string.Format(@"\\{0}", childNode.FullPath), Icons.FolderType.Closed, Icons.SystemIconSize.Small);
                            childNode.TreeView.ImageList.Images.Add(shareIcon);
                            imageIndex = childNode.TreeView.ImageList.Images.Count - 1;
                        }

                        childNode.ImageIndex = imageIndex;
                        childNode.SelectedImageIndex = imageIndex;

                        //
                        // Attempt to get root directoryinfo - need this to browse network sub-folders.
                        //
                        try
                        {
                            // The root DirectoryInfo is what later lets this share be browsed. If
                            // reading it throws, the share still appears but gets no placeholder,
                            // so it cannot be expanded.
                            childNode.Tag = share.Root;
                            if (childNode.Tag != null)
                            {
                                AddLoadingTreeNode(childNode.Nodes);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            // Any non-null object works as the loaded marker, since only the null check is used.
            node.Tag = new object(); // Indicates this node has been populated
            node.Expand();
        }

        /// <summary>
        /// Runs on a worker thread. A listing failure is shown as information and collapses the
        /// node, which puts a placeholder back while the Tag stays a DirectoryInfo, so a later
        /// expand tries again.
        /// </summary>
        private void shareTreeView_ExpandDirectoryTreeNodeAsync(TreeNode node)
        {
            try
            {
                DirectoryInfo[] directories = ((DirectoryInfo)node.Tag).GetDirectories();

                shareTreeView_NodePopulateDirectoryTreeNodes(node, directories);
            }
            catch (Exception exception)
            {
                DisplayMessageBox(exception.Message, MessageBoxIcon.Information);
                shareTreeView_CollapseNode(node);
            }
            finally
            {
                EnableUi();
            }
        }

        /// <summary>
        /// Replaces the node's children with its subfolders, each holding its own DirectoryInfo and
        /// a placeholder so it can be drilled into further.
        /// </summary>
        private void shareTreeView_NodePopulateDirectoryTreeNodes(TreeNode node, DirectoryInfo[] directories)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<TreeNode, DirectoryInfo[]>(shareTreeView_NodePopulateDirectoryTreeNodes), new object[] {node, directories});
                return;
            }

            node.Nodes.Clear();

            foreach (DirectoryInfo directory in directories)
            {
                TreeNode childNode = node.Nodes.Add(directory.Name);
                childNode.Tag = directory;

                // Subfolders reuse their parent's icon index rather than fetching a shell icon for
                // every folder.
                childNode.ImageIndex = childNode.Parent.ImageIndex;
                childNode.SelectedImageIndex = childNode.Parent.SelectedImageIndex;

                AddLoadingTreeNode(childNode.Nodes);
            }

            // Unlike server nodes, folder nodes mark loaded by dropping the DirectoryInfo, which
            // makes the expand handler skip them.
            node.Tag = null; // Indicates this node has been populated
            node.Expand();
        }

        /// <summary>
        /// Shows the wait cursor and disables OK while a fetch runs; Cancel stays enabled so the
        /// user can close the dialog mid-load.
        /// </summary>
        private void DisableUi()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(DisableUi));
                return;
            }

            shareTreeView_.Cursor = Cursors.WaitCursor;

            cancelButton_.Enabled = true;
            okButton_.Enabled = false;
        }

        /// <summary>
        /// Reverses DisableUi. Called from worker finally blocks, so it re-posts itself to the UI
        /// thread.
        /// </summary>
        private void EnableUi()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(EnableUi));
                return;
            }

            shareTreeView_.Cursor = Cursors.Default;

            cancelButton_.Enabled = true;
            okButton_.Enabled = true;
        }

        /// <summary>
        /// Posted asynchronously from worker threads, so the caller never blocks on the box; the
        /// dialog owns it and its title is the caption.
        /// </summary>
        private void DisplayMessageBox(string message, MessageBoxIcon icon)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string, MessageBoxIcon>(DisplayMessageBox), new object[] {message, icon});
                return;
            }

            MessageBox.Show(this, message, Text, MessageBoxButtons.OK, icon);
        }

        /// <summary>
        /// Collapses a node whose load failed and adds a placeholder so it can still be expanded
        /// again.
        /// </summary>
        private void shareTreeView_CollapseNode(TreeNode node)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<TreeNode>(shareTreeView_CollapseNode), new object[] {node});
                return;
            }

            node.Collapse();
            AddLoadingTreeNode(node.Nodes);
        }

        /// <summary>
        /// Closes with OK only if a node is selected; otherwise the dialog stays open and
        /// SelectedPath keeps its old value.
        /// </summary>
        private void okButton__Click(object sender, EventArgs e)
        {
            var node = shareTreeView_.SelectedNode;
            if (node != null)
            {
                // FullPath joins node texts with the tree's PathSeparator. With the default
                // backslash, server SRV1 and share Data give \\SRV1\Data.
                m_SelectedPath = string.Format(@"\\{0}", node.FullPath);
                DialogResult = DialogResult.OK;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Adds the placeholder child that makes a node expandable and shows the user that loading
        /// is under way.
        /// </summary>
        private static void AddLoadingTreeNode(TreeNodeCollection nodes)
        {
            TreeNode node = nodes.Add(Properties.Resources.NetShareBrowserDialog_AddLoadingTreeNode_Loading___);
            node.ImageIndex = 100;
            node.SelectedImageIndex = 100;
        }
    
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposing components also disposes the server image list, which was created inside
            // that container.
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NetShareBrowserDialog));
            this.panel1 = new System.Windows.Forms.Panel();
            this.cancelButton_ = new System.Windows.Forms.Button();
            this.okButton_ = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.shareTreeView_ = new DorbeVex.Client.Library.UI.Controls.STreeView();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.cancelButton_);
            this.panel1.Controls.Add(this.okButton_);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // cancelButton_
            // 
            resources.ApplyResources(this.cancelButton_, "cancelButton_");
            this.cancelButton_.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton_.Name = "cancelButton_";
            this.cancelButton_.UseVisualStyleBackColor = true;
            // 
            // okButton_
            // 
            resources.ApplyResources(this.okButton_, "okButton_");
            this.okButton_.Name = "okButton_";
            this.okButton_.UseVisualStyleBackColor = true;
            this.okButton_.Click += new System.EventHandler(this.okButton__Click);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.shareTreeView_);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // shareTreeView_
            // 
            resources.ApplyResources(this.shareTreeView_, "shareTreeView_");
            this.shareTreeView_.FullRowSelect = true;
            this.shareTreeView_.HideSelection = false;
            this.shareTreeView_.Name = "shareTreeView_";
            // 
            // NetShareBrowserDialog
            // 
            this.AcceptButton = this.okButton_;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton_;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NetShareBrowserDialog";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Load += new System.EventHandler(this.NetShareBrowserDialog_Load);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
    }
}

/*
 * Builds a lazily loaded folder tree over an ITreeDataProvider, with one node per provider root
 * plus an optional root of special folders, and keeps each node's check icon in step with
 * protectManager. Each unloaded node holds a single placeholder child tagged "+", and
 * OnBeforeExpand replaces it with the provider's subfolders, registering each node by path in
 * tagNodes, or in dublicateTagNodes when the path was already mapped, so later state changes can
 * find it. Clicking a check asks the provider whether the path is allowed, then edits
 * protectManager. Two ChangeValue handlers copy changes between protectManager and
 * _liveProtectManager. TreeDataProvider must be set before LoadStartNodes or any expansion,
 * because both call it.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Windows.Forms;
using CalnoNo.TreeView.FSProviders;
using VALSAFEN.Client.Core.Engines;
using DorbeVex.Common;
using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.UI.Tools;
using NetworkDriveException = DorbeVex.Client.Library.Backup.NetworkDriveException;

namespace CalnoNo.TreeView
{
    internal class ExplorerTreeView : RecursiveFSTreeView
    {
        private ITreeDataProvider treeDataProvider;

        /// <summary>
        /// Maps each special folder path, as the provider returns it, to its node under the special
        /// root; that node's tag is the same path with a trailing backslash.
        /// </summary>
        private readonly Hashtable specialNodes = new Hashtable();

        private IContainer components;

        private StringCollection specialFolders = new StringCollection();

        public ExplorerTreeView()
        {
            // The base constructor already assigned this list, so the setter's inequality check
            // sends no message here.
            StateImageList = imageListChk;

            protectManager.ChangeValue += protectManager_ChangeValue;
            _liveProtectManager.ChangeValue += new ProtectManager.ChangeStateEventHandler(_liveProtectManager_ChangeValue);
        }

        public ITreeDataProvider TreeDataProvider
        {
            get { return treeDataProvider; }
            set
            {
                treeDataProvider = value;
                protectManager.DataProvider = treeDataProvider;
                _liveProtectManager.DataProvider = treeDataProvider;
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }
        #endregion

        #region TreeView events

        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            base.OnBeforeExpand(e);

            TreeNode node = e.Node;

            // Only a node whose single child is the "+" placeholder is loaded here, so expanding
            // an already loaded node does not fetch again.
            if (node.Nodes.Count == 1 && node.Nodes[0].Tag.ToString() == "+")
            {
                base.BeginUpdate();
                Cursor = Cursors.WaitCursor;
                
                var path = node.Tag.ToString();
                
                // The placeholder is removed before the fetch; after a NetworkDriveException the
                // message is shown, dirs stays empty and the node is left with no children.
                node.Nodes.RemoveAt(0);
                var dirs = new StringCollection();
                try
                {
                    dirs = treeDataProvider.GetContainerNodesFor(path);
                }
                catch (NetworkDriveException ex)
                {
                    ElriVia.Show(null, ex.Message, MessageBoxButtons.OK, MessageBoxIcon.Asterisk); 
                }
                foreach (var dir in dirs)
                {
                    string display=GetShortName( dir);
                    // Finds the insertion index: the first existing child whose text sorts after
                    // the new name, which keeps children ordered by display name. Example: with
                    // children "Alpha" and "Gamma", inserting "Beta" passes "Alpha" (CompareTo
                    // gives -1, i becomes 1), then stops at "Gamma" (CompareTo gives 1), so "Beta"
                    // goes in at index 1.
                    int i = 0;
                    foreach (TreeNode nd in node.Nodes)
                    {
                        if (nd.Text.CompareTo(display) == 1)
                        {
                            break;
                        }
                        i++;
                    }

                    var sub = node.Nodes.Insert(i, dir, display);
                    CheckState status = protectManager.GetCheckState(dir);
                    SetImageIndex(status, sub, dir);
                    sub.Tag = dir;
                    // When the path is already mapped, for example the same folder reached under
                    // the special root and under its drive, the older node is kept in
                    // dublicateTagNodes and the new one takes tagNodes, so SetState can refresh
                    // both.
                    if (tagNodes.ContainsKey(sub.Tag))
                    {
                        dublicateTagNodes.Add(sub.Tag, tagNodes[sub.Tag]);
                    }
                    tagNodes[sub.Tag] = sub;
                    // The placeholder is added only when the provider reports subfolders, so leaf
                    // folders show no expand button.
                    if (treeDataProvider.HasContainerNodesFor(dir))
                    {
                        TreeNode subnode = sub.Nodes.Add(""); //to add '+' for expand files
                        subnode.Tag = "+";
                    }
                }
                Cursor = Cursors.Default;
                base.EndUpdate();
            }
        }
        #endregion

        /// <summary>
        /// After the base refresh by path, special folder nodes are synced separately, since they
        /// hang under their own root. A special folder counts as affected when either path is a
        /// prefix of the other, ignoring case: a change on C:\Users refreshes the special folder
        /// C:\Users\Me\Documents, and so does a change inside it.
        /// </summary>
        protected override void protectManager_ChangeState(object sender, ChangeStateEventArgs e)
        {
            string path = e.Path;

            SetState(path);
            foreach (string special_path in specialFolders)
            {
                if ((special_path.StartsWith(path, StringComparison.OrdinalIgnoreCase)
                    || path.StartsWith(special_path, StringComparison.OrdinalIgnoreCase)))
                {
                    TreeNode node = (TreeNode)specialNodes[special_path];
                    CheckState state = GetChecked(node);
                    var tag = (string)node.Tag;
                    tag = ConvertSpecial(tag);
                    // Uses the node's tag with any special prefix stripped, and sets the check
                    // only when it differs from what is shown.
                    CheckState status = protectManager.GetCheckState(tag);
                    if (state != status)
                    {
                        InternalSetChecked(node, status);
                    }
                }
            }
        }

        /// <summary>
        /// Removes a path from _liveProtectManager once protectManager no longer protects it, as a
        /// file or a folder according to e.IsFile; changes raised while
        /// protectManager.IsAddingFiles is true are skipped.
        /// </summary>
        private void protectManager_ChangeValue(object sender, ChangeStateEventArgs e)
        {
            if (protectManager.IsAddingFiles)
                return;
                
            bool isProtected = protectManager.IsFileProtected(e.Path);
            //если файл небыл установлен. удаляем его из списка разлоченных
            if (!isProtected)
            {
                if (e.IsFile)
                {
                    _liveProtectManager.RemoveProtectFile(e.Path);
                }
                else
                {
                    _liveProtectManager.RemoveProtectDir(e.Path);
                }
            }
        }
        
        /// <summary>
        /// Works in the opposite direction: a path that becomes protected in _liveProtectManager is
        /// added to protectManager, so with the handler above, paths in the live manager are pushed
        /// into protectManager.
        /// </summary>
        private void _liveProtectManager_ChangeValue(object sender, ChangeStateEventArgs e)
        {
            bool isProtected = _liveProtectManager.IsFileProtected(e.Path);
            //если файл для архивирования: добавляем его в список установленных (защищенных) файлов
            if (isProtected)
            {
                if (e.IsFile)
                {
                    protectManager.AddProtectFile(e.Path);
                }
                else
                {
                    protectManager.AddProtectDir(e.Path);
                }
            }
        }

        /// <summary>
        /// Returns the last path segment for display and keeps a drive's colon. Example: "C:\"
        /// trims to "C:", drops the colon to "C", Path.GetFileName gives "C", and the colon is put
        /// back as "C:"; "C:\Users\Me\" gives "Me".
        /// </summary>
        private static string GetShortName(string pathName)
        {
            string path = pathName.TrimEnd(new char[] { Path.DirectorySeparatorChar });
            bool hasColon = path.EndsWith(@":");
            if (hasColon)
            {
                path = path.TrimEnd(new char[] { ':' });
            } 
            string name = Path.GetFileName(path);
            return hasColon? name + ":": name ;
        }

        /// <summary>
        /// Sets the normal and selected icons from the provider's node type (the last argument
        /// picks the selected variant), then applies startState as the check image.
        /// </summary>
        private void SetImageIndex(CheckState startState, TreeNode treeNode, string path)
        {
            var type = treeDataProvider.GetNodeType(path);
            treeNode.ImageIndex = ImagesProvider.Instance.GetImageIndex((VALSAFEN.Client.Core.Engines.Backup.NodeType)type, path, false);
            treeNode.SelectedImageIndex = ImagesProvider.Instance.GetImageIndex((VALSAFEN.Client.Core.Engines.Backup.NodeType)type, path, true);

            SetChecked(treeNode, startState);
        }

        /// <summary>
        /// Builds the special root only when the provider returns special folders. The root is
        /// keyed and titled by the provider's root name, which GetParentNodes uses to look it up,
        /// and tagged SPECIAL. Each folder gets its own node with a placeholder child. A folder
        /// that fails is logged at debug level and skipped; any other failure is logged as an
        /// error.
        /// </summary>
        private void LoadSpecialNodes()
        {
            try
            {
                specialNodes.Clear();
            }
            catch (Exception ex)
            {
                SysLog.Error(ex, string.Format("Can't clear old infos."));
            }

            try
            {
                specialFolders = treeDataProvider.GetSpecialNodes();

                if (specialFolders.Count == 0)
                    return;

                specialRootNodeName = treeDataProvider.GetSpecialRootNodeName();
                TreeNode root = Nodes.Add(specialRootNodeName, specialRootNodeName);
                root.Tag = SPECIAL;
                tagNodes[root.Tag] = root;

                root.ImageIndex = 0;
                root.SelectedImageIndex = 1;

                foreach (string dir in specialFolders)
                {
                    try
                    {
                        string display = GetShortName(dir);

                        var node = new TreeNode(display) { Tag = dir + "\\" };
                        CheckState status = protectManager.GetCheckState(dir);

                        TreeNode subnode = node.Nodes.Add(""); //to add '+' for expand files
                        subnode.Tag = "+";
                        subnode.ImageIndex = (int)status;

                        specialNodes[dir] = node;
                        tagNodes[node.Tag] = node;
                        root.Nodes.Add(node);

                        CheckState startState = protectManager.GetCheckState(dir);
                        SetImageIndex(startState, node, dir);
                    }
                    catch (Exception e)
                    {
                        SysLog.Debug(e, "Can't add special folder [{0}] to tree view", dir);
                    }
                }
            }
            catch (Exception ex)
            {
                SysLog.Error(ex, "Can't load special folders");
            }
        }

        /// <summary>
        /// Before toggling, the provider must accept the path; if it refuses, the reason is shown,
        /// the node's children and its placeholder are cleared, and protection stays unchanged.
        /// </summary>
        protected override void ChangeNodeState(TreeNode node)
        {            
            //проверить можно ли выделить для захвата эту папку
            string path = node.Tag.ToString();
            string reason;
            if (!treeDataProvider.IsValid(path, out reason))
            {
                ElriVia.Show(null, reason, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                node.Nodes.Clear();
                return;
            }
            var dirsList = new StringCollection();
            var filesList = new StringCollection();
            
            path = ConvertSpecial(path);
            CheckState state = GetChecked(node);

            dirsList.Add(path);          
            
            // Unchecked or indeterminate nodes become protected. A checked node is unprotected
            // unless _liveProtectManager reports protected files inside it, in which case
            // ThrowMessageBox is raised instead. dirsList holds only this path, and filesList is
            // passed empty.
            if (state != CheckState.Checked)
            {
                protectManager.AddProtectDirs(dirsList);
                protectManager.AddProtectFiles(filesList);
            }
            else
            {
                if (_liveProtectManager.IsAnyProtectedFilesInside(dirsList, filesList))
                {
                    OnThrowMessageBox();
                    return;
                }
                protectManager.RemoveProtectDirs(dirsList);
                protectManager.RemoveProtectFiles(filesList);
            }
        }
        #region методы вызываемые внешней программой

        public void LoadStartNodes()
        {
            // When called from another thread, the method queues itself on the UI thread with
            // BeginInvoke and returns at once, so the caller does not wait for the load.
            if (InvokeRequired)
            {
                var act = new DorbeVex.Common.Extensions.Action(LoadStartNodes);
                BeginInvoke(act);
                return;
            }

            // Both tagNodes and dublicateTagNodes are cleared here, so no entries stay from
            // earlier loads.
            tagNodes.Clear();
            dublicateTagNodes.Clear();
            BeginUpdate();
            this.Nodes.Clear();
            ImageList = ImagesProvider.Instance.ImagesSmall;
            
            LoadSpecialNodes();
            
            foreach (string drive in treeDataProvider.GetRootNodes())
            {
                try
                {
                    // The key is the root as given and the text comes from
                    // ProtectManager.SeppRemove; the SeppAdd form is the tag that protectManager
                    // and tagNodes use. A root that throws is logged and skipped.
                    TreeNode treeNode = Nodes.Add(drive, ProtectManager.SeppRemove(drive));
                    string path = ProtectManager.SeppAdd(drive);
                    CheckState startState = protectManager.GetCheckState(path);

                    SetImageIndex(startState, treeNode, path);

                    treeNode.Tag = path;
                    tagNodes[treeNode.Tag] = treeNode;

                    TreeNode node = treeNode.Nodes.Add(""); //to add '+' for expand files
                    node.Tag = "+";
                    node.ImageIndex = (int)startState;
                }
                catch (Exception ex)
                {
                    SysLog.Error(ex);
                }
            }

            EndUpdate();
        }
        #endregion
    }
}

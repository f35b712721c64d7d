/*
 * Adds path-based check state to StateTreeView: every node's Tag is a path, and its check icon
 * follows protectManager, whose ChangeState event leads to SetState. SetState finds the nodes for
 * the changed path through tagNodes and dublicateTagNodes, corrects ancestors deepest first with
 * ChangeParent, and pushes the state into loaded children with ChangeChildren. Clicking a state
 * icon or pressing Space calls ChangeNodeState, which only edits protectManager. A check is stored
 * as the node's state image index, one above its CheckState value.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CalnoNo.TreeView.FSProviders;
using VALSAFEN.Client.Core.Engines;
using DorbeVex.Common;

namespace CalnoNo.TreeView
{
    internal class RecursiveFSTreeView : StateTreeView
    {

        /// <summary>
        /// Prefix for special folder paths and the tag of the special root; ConvertSpecial strips
        /// it before a path reaches protectManager.
        /// </summary>
        internal const string SPECIAL = "special:";
        public ProtectManager protectManager = new ProtectManager();
        public ProtectManager _liveProtectManager = new ProtectManager();

        protected internal Hashtable tagNodes = new Hashtable();
        /// <summary>
        /// Holds an earlier node whose path was mapped again, so a single path can reach two nodes.
        /// </summary>
        protected internal Hashtable dublicateTagNodes = new Hashtable();

        private System.ComponentModel.IContainer components;
        protected string specialRootNodeName;
        internal ImageList imageListChk;

        protected RecursiveFSTreeView()
        {
            InitializeComponent();

            StateImageList = imageListChk;

            protectManager.ChangeState += protectManager_ChangeState;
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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            var resources = new System.Resources.ResourceManager(typeof(RecursiveFSTreeView));
            imageListChk = new ImageList(components);
            // 
            // imageListChk
            // 
            imageListChk.ImageSize = new Size(16, 16);
            imageListChk.ColorDepth = ColorDepth.Depth32Bit;
            imageListChk.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListChk.ImageStream")));
            imageListChk.TransparentColor = Color.Magenta;
        }

        #endregion

        #region TreeView events

        /// <summary>
        /// Raises ClickStateIcon first, then toggles the node.
        /// </summary>
        protected override void OnClickStateIcon(TreeNode node)
        {
            base.OnClickStateIcon(node);
            ChangeNodeState(node);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            if (e.KeyCode == Keys.Space && SelectedNode != null)
            {
                ChangeNodeState(SelectedNode);
            }
        }
        #endregion
        
        /// <summary>
        /// Clears the node's children and removes every map entry whose tag starts with this node's
        /// tag, leaving the node's own entry. The keys are copied to arrays first because a
        /// Hashtable cannot be changed while its Keys are being enumerated. Example: with tag
        /// C:\A\, the entry C:\A\B\ goes and C:\A\ stays.
        /// </summary>
        public void ClearNode(TreeNode treeNode)
        {
            if (treeNode == null)
                return;

            var text = (string)treeNode.Tag;

            treeNode.Nodes.Clear();
            
            object[] keys1 = new object[tagNodes.Count];
            object[] keys2 = new object[dublicateTagNodes.Count];
            
            tagNodes.Keys.CopyTo(keys1, 0);
            dublicateTagNodes.Keys.CopyTo(keys2, 0);
            
            foreach (string tag in keys1)
            {
                if (tag.StartsWith(text) && tag != text)
                {
                    tagNodes.Remove(tag);
                }
            }

            foreach (string tag in keys2)
            {
                if (tag.StartsWith(text) && tag != text)
                {
                    dublicateTagNodes.Remove(tag);
                }
            }
        }

        /// <summary>
        /// Unlike ClearNode, this also detaches the node and removes its own entries.
        /// </summary>
        public void RemoveNode(TreeNode treeNode)
        {
            if (treeNode == null)
                return;

            ClearNode(treeNode);
            treeNode.Remove();

            var text = (string)treeNode.Tag;
            if (tagNodes.ContainsKey(text))
                tagNodes.Remove(text);
            if (dublicateTagNodes.ContainsKey(text))
                dublicateTagNodes.Remove(text);
        }

        /// <summary>
        /// Collects every mapped node whose tag is a prefix of path, which means the node itself
        /// and its loaded ancestors, plus any matching duplicates. Only when no duplicate matched
        /// does it add special-root children whose tag starts with path. The result is sorted
        /// deepest first.
        /// </summary>
        protected IList<TreeNode> GetParentNodes(string path)
        {
            var parentStates = new List<TreeNode>();
            var list = new List<TreeNode>();

            foreach (string key in tagNodes.Keys)
            {
                if (path.StartsWith(key))
                {
                    parentStates.Add((TreeNode)tagNodes[key]);
                }
            }

            foreach (string key in dublicateTagNodes.Keys)
            {
                if (path.StartsWith(key))
                {
                    list.Add((TreeNode)dublicateTagNodes[key]);
                }
            }

            if (list.Count == 0 && parentStates.Count > 0 && !string.IsNullOrEmpty(specialRootNodeName))
            {
                TreeNode special_node = Nodes[specialRootNodeName];
                if (special_node != null)
                {
                    foreach (TreeNode node in special_node.Nodes)
                    {
                        if (node.Tag.ToString().StartsWith(path))
                        {
                            list.Add(node);
                        }
                    }
                }
            }

            parentStates.AddRange(list);
            parentStates.Sort(new NodePathLengthComparer());

            return parentStates;
        }

        public class NodePathLengthComparer : IComparer<TreeNode>
        {
            #region IComparer Members

            public int Compare(TreeNode s1, TreeNode s2)
            {
                // Longest FullPath first: a node whose FullPath has 6 characters sorts before one
                // with 4.
                return s2.FullPath.Length.CompareTo(s1.FullPath.Length);
            }

            #endregion
        }

        /// <summary>
        /// Walks upward setting each check to protectManager's state. It stops at the first node
        /// that is already correct, at the special root, at a null tag, or above the top node.
        /// </summary>
        protected void ChangeParent(TreeNode node)
        {

            while (node != null && ((string)node.Tag) != null)
            {
                if ((string)node.Tag == SPECIAL)
                    return;
                CheckState state = GetChecked(node);
                CheckState status = protectManager.GetCheckState((string)node.Tag);
                if (status == state)
                    break;
                InternalSetChecked(node, status);
                node = node.Parent;
            }
        }

        /// <summary>
        /// Recurses only into children whose check actually changed; a node holding just the "+"
        /// placeholder is not loaded yet and is skipped.
        /// </summary>
        protected void ChangeChildren(TreeNode node)
        {
            if (node == null)
                return;
            if (node.Nodes.Count == 1 && ((string)node.Nodes[0].Tag) == "+")
            {
                return;
            }
            foreach (TreeNode child in node.Nodes)
            {
                CheckState state = GetChecked(child);
                CheckState status = protectManager.GetCheckState((string)child.Tag);
                if (state != status)
                {
                    InternalSetChecked(child, status);
                    ChangeChildren(child);
                }
            }
        }

        /// <summary>
        /// Example: "special:C:\Docs" becomes "C:\Docs"; a path without the prefix at index 0 is
        /// returned unchanged.
        /// </summary>
        public static string ConvertSpecial(string path)
        {
            bool special = path.IndexOf(SPECIAL) == 0;

            if (special)
            {
                path = path.Substring(SPECIAL.Length);
            }
            return path;
        }

        /// <summary>
        /// Only protectManager is edited here; the icon changes later through the ChangeState
        /// handler when protectManager raises that event. A checked node that still has protected
        /// files in _liveProtectManager raises ThrowMessageBox instead of being removed.
        /// </summary>
        protected virtual void ChangeNodeState(TreeNode node)
        {
            string path = (string)node.Tag;

            path = ConvertSpecial(path);

            CheckState state = GetChecked(node);

            if (state != CheckState.Checked)
            {
                protectManager.AddProtectDir(path);
            }
            else
            {
                if (_liveProtectManager.IsAnyProtectedFilesInside(path))
                {
                    OnThrowMessageBox();
                    return;
                }
                protectManager.RemoveProtectDir(path);
            }
        }

        protected void InternalSetChecked(TreeNode node, CheckState state)
        {
            // Wraps the change in OnBeforeCheck and OnAfterCheck with TreeViewAction.Unknown, so
            // check handlers also see changes made in code.
            var e = new TreeViewCancelEventArgs(node, false, TreeViewAction.Unknown);
            OnBeforeCheck(e);
            SetChecked(node, state);
            OnAfterCheck(new TreeViewEventArgs(node, TreeViewAction.Unknown));
        }

        public CheckState GetChecked(TreeNode node)
        {
            // State image index 0 means no image, so indexes 1, 2 and 3 map to CheckState 0, 1 and
            // 2 (Unchecked, Checked, Indeterminate).
            uint obj = GetState(node);
            return (CheckState)(obj - 1);
        }

        protected void SetChecked(TreeNode node, CheckState state)
        {
            // Example: Checked (1) is stored as index 2.
            SetState(node, (uint)state + 1);
        }

        /// <summary>
        /// Refreshes every node that shows path: first the nodes from GetParentNodes, then the
        /// mapped node and its duplicate, each corrected both upward and downward.
        /// </summary>
        protected void SetState(string path)
        {
            path = ConvertSpecial(path);

            var node = (TreeNode)tagNodes[path];
            var dnode = (TreeNode)dublicateTagNodes[path];
            IList<TreeNode> parentStates = GetParentNodes(path);

            foreach (TreeNode treeNode in parentStates)
            {
                ChangeParent(treeNode);
            }


            if (node != null)
            {
                ChangeParent(node);
                ChangeChildren(node);
            }

            if (dnode != null)
            {
                ChangeParent(dnode);
                ChangeChildren(dnode);
            }
        }

        protected virtual void protectManager_ChangeState(object sender, ChangeStateEventArgs e)
        {
            string path = e.Path;

            SetState(path);
        }

        #region events
        
        #region ThrowMessageBox event

        public event EventHandler ThrowMessageBox;

        protected void OnThrowMessageBox()
        {
            // Raised with null event args, and only when there are subscribers.
            if (ThrowMessageBox != null)
            {
                ThrowMessageBox(this, null);
            }
        }

        #endregion

        #endregion
    }
}

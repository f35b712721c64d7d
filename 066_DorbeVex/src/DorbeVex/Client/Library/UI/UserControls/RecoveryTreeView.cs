using System;
using System.Linq;
using System.Windows.Forms;
using VALSAFEN.Client.Core.Engines.Domain;
using DorbeVex.Client.Library.UI.Controls;

namespace DorbeVex.Client.Library.UI.UserControls
{
	/// <summary>
	/// Folder tree of the recovery control: one node a container unit of the archive (the unit in
	/// Tag), children loaded when a node expands, check boxes drawn from the units' IsChecked.
	/// </summary>
	public class RecoveryTreeView : ThreeStateTreeView
	{
		private bool threeStateCheckBoxes;

		public event Action<TreeNode> CheckStateChanged;

		public event EventHandler OnItemCheckStateChanged;

		public bool ThreeStateCheckBoxes
		{
			get { return threeStateCheckBoxes; }
			set
			{
				threeStateCheckBoxes = value;
				foreach (TreeNode node in Nodes)
				{
					RefreshNodeState(node);
				}
			}
		}

		public DataUnit SelectedDataUnit
		{
			get { return GetDataUnit(SelectedNode); }
		}

		public TreeNode RootNodeOfSelectedNode
		{
			get
			{
				TreeNode node = SelectedNode;
				while (node != null && node.Parent != null)
				{
					node = node.Parent;
				}
				return node;
			}
		}

		public static DataUnit GetDataUnit(TreeNode node)
		{
			return node == null ? null : node.Tag as DataUnit;
		}

		public void Fill(DataUnit[] roots)
		{
			BeginUpdate();
			try
			{
				Nodes.Clear();
				foreach (DataUnit root in roots)
				{
					Nodes.Add(CreateNode(root));
				}
			}
			finally
			{
				EndUpdate();
			}
			foreach (TreeNode node in Nodes)
			{
				RefreshNodeState(node);
			}
			SelectedNode = Nodes.Count > 0 ? Nodes[0] : null;
		}

		/// <summary>
		/// Selects the node of the unit, expanding its parents.
		/// </summary>
		public void Open(DataUnit dataUnit)
		{
			var path = new System.Collections.Generic.List<DataUnit>();
			for (DataUnit du = dataUnit; du != null; du = du.Parent())
			{
				path.Insert(0, du);
			}

			TreeNodeCollection nodes = Nodes;
			TreeNode found = null;
			foreach (DataUnit du in path)
			{
				TreeNode node = nodes.Cast<TreeNode>().FirstOrDefault(n => n.Tag == du);
				if (node == null)
				{
					continue;
				}
				found = node;
				LoadChildren(node);
				nodes = node.Nodes;
			}

			if (found != null)
			{
				if (found.Parent != null)
				{
					found.Parent.Expand();
				}
				SelectedNode = found;
			}
		}

		public void RefreshNodeState(TreeNode node)
		{
			if (node == null || !threeStateCheckBoxes)
			{
				return;
			}
			DataUnit du = GetDataUnit(node);
			if (du != null)
			{
				SetState(node, du.IsChecked == null ? CheckState.Indeterminate : du.IsChecked.Value ? CheckState.Checked : CheckState.Unchecked);
			}
			foreach (TreeNode child in node.Nodes)
			{
				RefreshNodeState(child);
			}
		}

		/// <summary>
		/// Drops the nodes of units that left their parents (deleted), from the selected node up to
		/// its root.
		/// </summary>
		public void RefreshSelectedNodeToRoot()
		{
			for (TreeNode node = SelectedNode; node != null; node = node.Parent)
			{
				DataUnit du = GetDataUnit(node);
				if (du == null || !node.Nodes.Cast<TreeNode>().Any(n => n.Tag is DataUnit))
				{
					continue;
				}
				DataUnit[] children = du.Children(true);
				foreach (TreeNode child in node.Nodes.Cast<TreeNode>().ToArray())
				{
					if (!children.Contains(GetDataUnit(child)))
					{
						child.Remove();
					}
				}
			}
		}

		protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
		{
			LoadChildren(e.Node);
			base.OnBeforeExpand(e);
		}

		protected override void OnClickStateIcon(TreeNode tn)
		{
			DataUnit du = GetDataUnit(tn);
			if (!threeStateCheckBoxes || du == null)
			{
				return;
			}
			du.IsChecked = du.IsChecked != true;
			TreeNode root = tn;
			while (root.Parent != null)
			{
				root = root.Parent;
			}
			RefreshNodeState(root);

			CheckStateChanged?.Invoke(tn);
			OnItemCheckStateChanged?.Invoke(this, EventArgs.Empty);
		}

		private static TreeNode CreateNode(DataUnit du)
		{
			var node = new TreeNode(du.Name) { Tag = du };
			if (du.Children(true).Length > 0)
			{
				// Placeholder until the node first expands.
				node.Nodes.Add(new TreeNode());
			}
			return node;
		}

		private void LoadChildren(TreeNode node)
		{
			DataUnit du = GetDataUnit(node);
			if (du == null || node.Nodes.Cast<TreeNode>().Any(n => n.Tag is DataUnit))
			{
				return;
			}
			node.Nodes.Clear();
			foreach (DataUnit child in du.Children(true))
			{
				node.Nodes.Add(CreateNode(child));
			}
			RefreshNodeState(node);
		}
	}
}

/*
 * Shows a three-state tree of backup sources whose check boxes mirror what ProtectManager
 * includes. The roots are special folders, fixed, removable and mapped network drives, and saved
 * network connections, followed by an "add network connection" link node. Folder children load
 * lazily: an expandable node gets one child tagged "dummy", which OnBeforeExpand swaps for the
 * real subfolders. Clicking a state icon, or pressing Space, adds or removes a protect item.
 * ProtectManager then raises ChangeState, and the handler re-reads state for every root registered
 * under that path's root. Network connections are kept in step across the root node,
 * _openedNetworkConnections, _includedFilesset and the repository. FileSystemProvider must be set
 * before LoadStartNodes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Alphaleonis.Win32.Filesystem;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Backup.FileSet;
using VALSAFEN.Client.Core.Engines.Backup.FileSystem;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Tools;
using static VALSAFEN.Client.Core.Global;
using DorbeVex.Client.Library.Properties;
using DorbeVex.Client.Library.UI.Tools;
using Engines = VALSAFEN.Client.Core.Engines;

namespace DorbeVex.Client.Library.UI.UserControls
{
	public class BackupTreeView : Controls.ThreeStateTreeView
	{
		private IContainer components;

		private readonly NetworkConnectionRepository _networkConnectionRepository;

		private IFileSystemProvider _fileSystemProvider;

		private string _userName;

		/// <summary>
		/// Connections keyed case-insensitively by RemoteName. This control disposes every entry
		/// when it is disposed.
		/// </summary>
		private readonly Dictionary<string, Engines.Backup.NetworkConnection> _openedNetworkConnections = new Dictionary<string, Engines.Backup.NetworkConnection>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Holds each connection's RemoteName as an included folder. It is handed to the UNC prompt
		/// helper.
		/// </summary>
		private readonly Fileset _includedFilesset = new Fileset(null);

		/// <summary>
		/// Maps a path root to the root nodes registered under it. A change to any path under that
		/// root refreshes all of those nodes and their loaded subtrees.
		/// </summary>
		private Dictionary<string, List<TreeNode>> _mapFromRootsToTreeNodes = new Dictionary<string, List<TreeNode>>(StringComparer.OrdinalIgnoreCase);

		public readonly IProtectManager ProtectManager = ProtectManagerFactory.Create();

		private TreeNode _addNetworkConnectionNode;

		public BackupTreeView()
		{
			InitializeComponent();
			// The subscription happens before the design-mode exit. In the designer the repository
			// stays null.
			ProtectManager.ChangeState += _protectManager_ChangeState;
			if (Design.Mode)
			{
				return;
			}
			_networkConnectionRepository = new NetworkConnectionRepository();
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			ResumeLayout(false);
		}

		public IFileSystemProvider FileSystemProvider
		{
			get
			{
				return _fileSystemProvider;
			}
			set
			{
				_fileSystemProvider = value;
			}
		}

		/// <summary>
		/// Rebuilds every root node. Roots are added in this order: special folders, fixed drives,
		/// removable drives, mapped network drives, saved connections, and the link node last.
		/// SaveNewNetworkDrive relies on that last position.
		/// </summary>
		public void LoadStartNodes(string userName, bool checkForNetworkErrors = true)
		{
			Guard.AgainstNullOrEmpty(userName, "userName");
			// From another thread this queues itself on the UI thread and returns at once, before
			// any node exists.
			if (InvokeRequired)
			{
				Action<string, bool> method = LoadStartNodes;
				BeginInvoke(method, new object[2] { userName, checkForNetworkErrors });
				return;
			}
			// Nodes.Clear below discards the old roots, so their registrations are dropped too.
			_mapFromRootsToTreeNodes = new Dictionary<string, List<TreeNode>>(StringComparer.OrdinalIgnoreCase);
			ImageList = ImagesProvider.Instance.ImagesSmall;
			_userName = userName;
			BeginUpdate();
			Nodes.Clear();
			foreach (string item in _fileSystemProvider.GetSpecialFolders(false))
			{
				string name = Path.GetFileName(item);
				// A bare root such as "C:\" has an empty file name, so the full path becomes the
				// label.
				name = (string.IsNullOrEmpty(name) ? item : name);
				TreeNode node = AddNode(Nodes.Count, item, name);
				if (node != null)
				{
					// The placeholder child makes the node show an expand glyph before its folders
					// are listed.
					node.Nodes.Add(string.Empty).Tag = "dummy";
				}
			}
			foreach (global::Integration.PInvoke.FileSystemProvider.Drive drive in _fileSystemProvider.GetDrives(System.IO.DriveType.Fixed, false))
			{
				TreeNode node2 = AddNode(Nodes.Count, drive.Name, drive.Name);
				if (node2 != null)
				{
					node2.Nodes.Add(string.Empty).Tag = "dummy";
				}
			}
			foreach (global::Integration.PInvoke.FileSystemProvider.Drive drive2 in _fileSystemProvider.GetDrives(System.IO.DriveType.Removable, false))
			{
				TreeNode node3 = AddNode(Nodes.Count, drive2.Name, drive2.Name);
				if (node3 != null)
				{
					node3.Nodes.Add(string.Empty).Tag = "dummy";
				}
			}
			foreach (global::Integration.PInvoke.FileSystemProvider.Drive drive3 in _fileSystemProvider.GetDrives(System.IO.DriveType.Network, false))
			{
				// Mapped drives are keyed by their remote path, so their map entry and tag follow
				// the share rather than the drive letter.
				TreeNode node4 = AddNode(Nodes.Count, drive3.RemoteName, drive3.Name + " - " + drive3.RemoteName + ")");
				if (node4 != null)
				{
					SetNodesIcons(CheckState.Unchecked, node4, drive3.Name);
					node4.Nodes.Add(string.Empty).Tag = "dummy";
				}
			}
			List<Engines.Backup.NetworkConnection> list = _networkConnectionRepository.Load(userName, NetworkConnectionType.OnlineBackupNetConnection);
			foreach (Engines.Backup.NetworkConnection item2 in list)
			{
				AddNetworkNode(Nodes.Count, item2);
			}
			_addNetworkConnectionNode = Nodes.Add(Resources.AddMappedDriveViewHelper_addNetworkConnectionText_Add_network_connection);
			_addNetworkConnectionNode.NodeFont = new Font(Font.FontFamily, Font.Size, FontStyle.Underline, GraphicsUnit.Point);
			_addNetworkConnectionNode.ForeColor = Color.Blue;
			int imageIndex = ImagesProvider.Instance.GetImageIndex(NodeType.AddNetworkDrive);
			_addNetworkConnectionNode.ImageIndex = imageIndex;
			_addNetworkConnectionNode.SelectedImageIndex = imageIndex;
			// Detaching first keeps a repeated LoadStartNodes from attaching the handler twice.
			NodeMouseClick -= OnNodeMousseClick;
			NodeMouseClick += OnNodeMousseClick;
			EndUpdate();
			if (checkForNetworkErrors)
			{
				// These are connections that were still not opened after AddNetworkNode tried to
				// open them.
				List<Engines.Backup.NetworkConnection> list3 = list.Where((Engines.Backup.NetworkConnection c) => !c.IsOpened).ToList();
				if (list3.Count > 0)
				{
					StringBuilder stringBuilder = new StringBuilder();
					stringBuilder.AppendLine(Resources.BackupTreeView_LoadStartNodes_Following_network_connection_failed_to_connect_);
					foreach (Engines.Backup.NetworkConnection item3 in list3)
					{
						stringBuilder.AppendFormat(" + {0}", item3.RemoteName);
						stringBuilder.AppendLine();
					}
					stringBuilder.AppendLine();
					stringBuilder.Append(Resources.BackupTreeView_LoadStartNodes_Please_reconfigure_these_connections_);
					ElriVia.Show(null, stringBuilder.ToString(), ElriViaButtons.OK, MessageBoxIcon.Asterisk);
				}
			}
		}

		/// <summary>
		/// Inserts a root node at index and registers it under its path root. Returns null, and
		/// adds nothing, when the path has no root. Also returns null when an exception occurs,
		/// which is logged. Callers must check for null.
		/// </summary>
		private TreeNode AddNode(int index, string nodePath, string nodeName)
		{
			try
			{
				string pathRoot = Path.GetPathRoot(nodePath);
				if (!string.IsNullOrEmpty(pathRoot))
				{
					if (!_mapFromRootsToTreeNodes.TryGetValue(pathRoot, out var value))
					{
						value = new List<TreeNode>();
						_mapFromRootsToTreeNodes[pathRoot] = value;
					}
					TreeNode treeNode = Nodes.Insert(index, nodePath, nodeName);
					treeNode.Tag = nodePath.AppendDirectorySeparator();
					SetNodesIcons(CheckState.Unchecked, treeNode, nodePath);
					value.Add(treeNode);
					return treeNode;
				}
			}
			catch (Exception exception)
			{
				SysLog.Error(exception);
			}
			return null;
		}

		/// <summary>
		/// Adds a saved or newly created connection as a root. The node's Tag is replaced by the
		/// connection object itself. If opening the connection or reaching its folder fails, the
		/// node gets the error as a tooltip and the bad-share icon. It also gets no placeholder, so
		/// it cannot expand. The connection is registered in the dictionary and the fileset whether
		/// or not it opened.
		/// </summary>
		private void AddNetworkNode(int index, Engines.Backup.NetworkConnection item)
		{
			TreeNode treeNode = AddNode(index, item.RemoteName, item.RemoteName);
			if (treeNode == null)
			{
				return;
			}
			treeNode.Tag = item;
			int num = ImagesProvider.Instance.GetImageIndex(NodeType.NetworkShare, item.RemoteName);
			if (!item.IsOpened)
			{
				try
				{
					item.Open();
					PathUtils.AccessFolder(item.RemoteName);
				}
				catch (Exception exception)
				{
					SysLog.Error(exception, "AddListNetworkNode('{0}') {1}", item.RemoteName, exception.Message);
					treeNode.ToolTipText = exception.Message;
					num = ImagesProvider.Instance.GetImageIndex(NodeType.BadNetworkShare, item.RemoteName);
				}
			}
			if (item.IsOpened)
			{
				treeNode.Nodes.Add(string.Empty).Tag = "dummy";
			}
			SetNetworkNodesIcons(treeNode, num);
			_openedNetworkConnections[item.RemoteName] = item;
			_includedFilesset.IncludeFolder(item.RemoteName, false);
		}

		private static void SetNetworkNodesIcons(TreeNode node, int imageIndex)
		{
			node.ImageIndex = imageIndex;
			node.SelectedImageIndex = imageIndex;
		}

		/// <summary>
		/// Only a left click on the link node starts the new-connection flow.
		/// </summary>
		private void OnNodeMousseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			if (e.Node == _addNetworkConnectionNode && e.Button == MouseButtons.Left)
			{
				NewNetworkConnection();
			}
		}

		/// <summary>
		/// Walks every root and, through recursion, each child already loaded.
		/// </summary>
		public void RefreshRootsCheckStates()
		{
			if (_fileSystemProvider == null)
			{
				return;
			}
			foreach (TreeNode node in Nodes)
			{
				RefreshNodeCheckState(node);
			}
		}

		/// <summary>
		/// Raises BeforeCheck and AfterCheck around SetState, so listeners see programmatic state
		/// changes as well.
		/// </summary>
		private void SetNodeState(TreeNode node, CheckState stateToSet)
		{
			TreeViewCancelEventArgs tvcea = new TreeViewCancelEventArgs(node, cancel: false, TreeViewAction.Unknown);
			OnBeforeCheck(tvcea);
			SetState(node, stateToSet);
			OnAfterCheck(new TreeViewEventArgs(node, TreeViewAction.Unknown));
		}

		private void _protectManager_ChangeState(object sender, ChangeStateEventArgs e)
		{
			RefreshNodeCheckState(e.Path);
		}

		/// <summary>
		/// Refreshes every root sharing the path's root, not only the node for that exact path.
		/// </summary>
		private void RefreshNodeCheckState(string path)
		{
			List<TreeNode> list = FindNodesByPath(path);
			if (list == null)
			{
				return;
			}
			foreach (TreeNode item in list)
			{
				RefreshNodeCheckState(item);
			}
		}

		/// <summary>
		/// Returns null when the path has no root or that root was never registered. Otherwise it
		/// returns the live list, which RemoveNetworkConnection edits in place.
		/// </summary>
		private List<TreeNode> FindNodesByPath(string path)
		{
			string pathRoot = Path.GetPathRoot(path);
			if (string.IsNullOrEmpty(pathRoot))
			{
				return null;
			}
			if (!_mapFromRootsToTreeNodes.TryGetValue(pathRoot, out var value))
			{
				return null;
			}
			return value;
		}

		/// <summary>
		/// Skips untagged nodes and placeholders, so recursion stops at folders that have not been
		/// expanded. A node shown in green is live protected.
		/// </summary>
		private void RefreshNodeCheckState(TreeNode node)
		{
			if (node?.Tag == null)
			{
				return;
			}
			string text = node.Tag.ToString();
			if (text == "dummy")
			{
				return;
			}
			CheckState stateToSet = GetCheckState(ProtectManager.GetCheckState(text));
			SetNodeState(node, stateToSet);
			bool flag = ProtectManager.IsLiveProtected(text);
			node.ForeColor = (flag ? Color.Green : SystemColors.ControlText);
			foreach (TreeNode node2 in node.Nodes)
			{
				RefreshNodeCheckState(node2);
			}
		}

		/// <summary>
		/// A NBool.Null answer becomes Indeterminate. Any value outside the three cases counts as
		/// unchecked.
		/// </summary>
		private CheckState GetCheckState(NBool checkState)
		{
			switch (checkState)
			{
			case NBool.True:
				return CheckState.Checked;
			case NBool.False:
				return CheckState.Unchecked;
			case NBool.Null:
				return CheckState.Indeterminate;
			default:
				return CheckState.Unchecked;
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.KeyCode == Keys.Space && SelectedNode != null)
			{
				OnClickStateIcon(SelectedNode);
			}
		}

		protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
		{
			base.OnBeforeExpand(e);
			if (e.Node.Tag == null)
			{
				return;
			}
			// Children load only when the sole child is the placeholder, that is, on first
			// expansion. Later expansions keep what was loaded.
			if (e.Node.Nodes.Count == 1 && e.Node.Nodes[0].Tag != null && e.Node.Nodes[0].Tag.ToString() == "dummy")
			{
				BeginUpdate();
				try
				{
					string text = e.Node.Tag.ToString();
					IEnumerable<string> foldersSwallowExceptions;
					try
					{
						foldersSwallowExceptions = _fileSystemProvider.GetFoldersSwallowExceptions(text, true);
					}
					catch (Exception ex)
					{
						SysLog.Error(ex);
						// Cancelling leaves the placeholder in place, so the next expansion tries
						// the listing again.
						e.Cancel = true;
						ElriVia.Show(null, ex.Message, ElriViaButtons.OK, MessageBoxIcon.Asterisk);
						return;
					}
					e.Node.Nodes.Clear();
					foreach (string item in foldersSwallowExceptions)
					{
						// The label is the last path segment after trimming the trailing
						// separator. For example, "C:\Data\Docs\" shows as "Docs". These child
						// nodes are not registered in the root map; they are reached through their
						// root.
						TreeNode treeNode = e.Node.Nodes.Add(item, Path.GetFileName(item.TrimEnd(System.IO.Path.DirectorySeparatorChar)));
						treeNode.Tag = item;
						treeNode.ForeColor = (ProtectManager.IsLiveProtected(item) ? Color.Green : SystemColors.ControlText);
						if (_fileSystemProvider.HasFolders(item))
						{
							treeNode.Nodes.Add(string.Empty).Tag = "dummy";
						}
						CheckState state = GetCheckState(ProtectManager.GetCheckState(item));
						SetNodesIcons(state, treeNode, item);
					}
				}
				finally
				{
					EndUpdate();
				}
			}
		}

		/// <summary>
		/// Picks the normal and selected icons from the provider's node type for the path, then
		/// applies the check state.
		/// </summary>
		private void SetNodesIcons(CheckState state, TreeNode node, string path)
		{
			NodeType nodeType = _fileSystemProvider.GetNodeType(path);
			node.ImageIndex = ImagesProvider.Instance.GetImageIndex(nodeType, path);
			node.SelectedImageIndex = ImagesProvider.Instance.GetImageIndex(nodeType, path, true);
			SetState(node, state);
		}

		protected override void OnClickStateIcon(TreeNode tn)
		{
			if (tn.Tag == null)
			{
				return;
			}
			string text = tn.Tag.ToString();
			// Read from ProtectManager, which the node's box mirrors (RefreshNodeCheckState): Mono's
			// tree keeps no state image to read back.
			CheckState state = GetCheckState(ProtectManager.GetCheckState(text));
			// A checked node is removed. If the folder is explicitly live protected, or holds
			// live-protected items, the user must confirm first. Unchecked and indeterminate nodes
			// both take the add path below.
			if (state == CheckState.Checked)
			{
				bool num = ProtectManager.IsExplicitlyLiveProtected(text);
				if (num)
				{
					if (ElriVia.Show(null, Resources.BackupTreeView_UncheckLiveProtectedFolder_ConfirmationMessage, ElriViaButtons.YesNo, MessageBoxIcon.Exclamation) != DialogResult.Yes)
					{
						return;
					}
				}
				else
				{
					bool flag = ProtectManager.HasFilesOrFolders(text, (FilesetItem c) => c.IsLiveProtected);
					if (flag && ElriVia.Show(null, Resources.BackupTreeView_UncheckFolderWithLiveProtectSubItems_ConfirmationMessage, ElriViaButtons.YesNo, MessageBoxIcon.Exclamation) != DialogResult.Yes)
					{
						return;
					}
				}
				ProtectManager.RemoveProtectItem(text);
				return;
			}
			// For a UNC path, nothing is added when TryAccessNetworkShare returns true, which
			// happens when the helper's PromptForUnc returned false.
			if (PathUtils.IsUnc(text) && TryAccessNetworkShare(text))
			{
				return;
			}
			// Any other path starting with two backslashes is refused.
			if (!PathUtils.IsUnc(text) && text.StartsWith("\\\\", StringComparison.OrdinalIgnoreCase))
			{
				ElriVia.Show(null, Resources.WebDav_drives_are_not_supported, ElriViaButtons.OK, MessageBoxIcon.Asterisk);
				return;
			}
			bool num2 = ProtectManager.IsExplicitlyLiveProtected(text);
			// A folder that is not explicitly live protected but contains live-protected items
			// needs confirmation before it is added.
			if (!num2 && ProtectManager.HasFilesOrFolders(text, (FilesetItem c) => c.IsLiveProtected))
			{
				DialogResult dialogResult = ElriVia.Show(null, Resources.BackupTreeView_CheckFolderWithLiveProtectSubItems_ConfirmationMessage, ElriViaButtons.YesNo, MessageBoxIcon.Exclamation);
				if (dialogResult != DialogResult.Yes)
				{
					return;
				}
			}
			// Passes whether the folder is already explicitly live protected.
			ProtectManager.AddProtectDir(text, num2);
		}

		/// <summary>
		/// Runs the helper's UNC prompt, which may open or replace a connection in
		/// _openedNetworkConnections. If the returned connection's name is new, it gets a new root
		/// node. If the name is known but the object is not in the snapshot taken before the
		/// prompt, the helper replaced it, so the existing root is rebound. Returns the inverse of
		/// the helper's result.
		/// </summary>
		private bool TryAccessNetworkShare(string path)
		{
			Engines.Backup.NetworkConnection[] array = new Engines.Backup.NetworkConnection[_openedNetworkConnections.Count];
			_openedNetworkConnections.Values.CopyTo(array, 0);
			Engines.Backup.NetworkConnection item = null;
			bool result = AddMappedDriveViewHelper.PromptForUnc(this, path, ref item, _openedNetworkConnections, _includedFilesset, false);
			if (item != null)
			{
				if (!_openedNetworkConnections.ContainsKey(item.RemoteName))
				{
					SaveNewNetworkDrive(item);
				}
				else if (!array.Contains(item))
				{
					TreeNode nodeByConnectionName = GetNodeByConnectionName(item.RemoteName);
					if (nodeByConnectionName != null)
					{
						SetNetworkNodeConnection(nodeByConnectionName, item);
					}
				}
			}
			return !result;
		}

		public Engines.Backup.NetworkConnection GetNetworkConnectionFrom(TreeNode treeNode)
		{
			return treeNode?.Tag as Engines.Backup.NetworkConnection;
		}

		/// <summary>
		/// Climbs to the topmost ancestor and checks whether it is tagged with a connection. A
		/// connection root itself also returns true.
		/// </summary>
		public bool IsParentNodeIsNetworkConnectionFor(TreeNode treeNode)
		{
			if (treeNode == null)
			{
				return false;
			}
			TreeNode treeNode2 = treeNode;
			TreeNode treeNode3 = treeNode.Parent;
			while (treeNode3 != null)
			{
				treeNode2 = treeNode3;
				treeNode3 = treeNode2.Parent;
			}
			return treeNode2.Tag is Engines.Backup.NetworkConnection;
		}

		/// <summary>
		/// Removes the node from the tree in every case. Only a connection-tagged node then goes on
		/// to be unregistered, disposed, and dropped from the dictionary, fileset, repository and
		/// protect items. Finally the backup set is saved.
		/// </summary>
		public void RemoveNetworkConnection(TreeNode treeNode)
		{
			Guard.AgainstNull(treeNode, "treeNode");
			treeNode.Remove();
			if (!(treeNode.Tag is Engines.Backup.NetworkConnection networkConnection))
			{
				return;
			}
			List<TreeNode> list = FindNodesByPath(networkConnection.RemoteName);
			list?.Remove(treeNode);
			networkConnection.Dispose();
			_openedNetworkConnections.Remove(networkConnection.RemoteName);
			_includedFilesset.Exclude(networkConnection.RemoteName);
			_networkConnectionRepository.Remove(networkConnection.RemoteName, _userName, NetworkConnectionType.OnlineBackupNetConnection);
			ProtectManager.RemoveProtectItem(networkConnection.RemoteName);
			OnlineBackupRepository.Save(_userName, ProtectManager, true);
		}

		/// <summary>
		/// The helper returns a new connection, or null when the edit is cancelled. On success the
		/// root found by the old name is rebound and the old connection is disposed. Returns false
		/// when cancelled or when no root carries the old name.
		/// </summary>
		public bool EditNetworkConnection(Engines.Backup.NetworkConnection toEdit)
		{
			Guard.AgainstNull(toEdit, "toEdit");
			Engines.Backup.NetworkConnection networkConnection = AddMappedDriveViewHelper.EditNetworkConnection(this, toEdit, _openedNetworkConnections);
			if (networkConnection != null)
			{
				Engines.Backup.NetworkConnection networkConnection2 = networkConnection;
				string remoteName = toEdit.RemoteName;
				TreeNode nodeByConnectionName = GetNodeByConnectionName(remoteName);
				if (nodeByConnectionName != null)
				{
					SetNetworkNodeConnection(nodeByConnectionName, networkConnection2);
					toEdit.Dispose();
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Also registers the node under the new connection's root. Does nothing further unless the
		/// node is currently tagged with a connection.
		/// </summary>
		private void SetNetworkNodeConnection(TreeNode node, Engines.Backup.NetworkConnection networkConnection)
		{
			string remoteRoot = networkConnection.RemoteRoot;
			if (!_mapFromRootsToTreeNodes.TryGetValue(remoteRoot, out var value))
			{
				value = new List<TreeNode>();
				_mapFromRootsToTreeNodes[remoteRoot] = value;
			}
			if (!value.Contains(node))
			{
				value.Add(node);
			}
			if (!(node.Tag is Engines.Backup.NetworkConnection networkConnection2))
			{
				return;
			}
			// The node resets to a collapsed placeholder, so the next expansion lists folders
			// through the new connection.
			node.Nodes.Clear();
			node.Tag = networkConnection;
			node.Text = networkConnection.RemoteName;
			int num2 = ImagesProvider.Instance.GetImageIndex(networkConnection.IsOpened ? NodeType.NetworkShare : NodeType.BadNetworkShare, networkConnection2.RemoteName);
			node.ImageIndex = num2;
			node.SelectedImageIndex = num2;
			node.Nodes.Clear();
			node.Nodes.Add(new TreeNode
			{
				Tag = "dummy"
			});
			node.Collapse();
			node.ToolTipText = string.Empty;
			// Swaps the old connection for the new one in the repository, the dictionary and the
			// fileset.
			_networkConnectionRepository.Remove(networkConnection2.RemoteName, _userName, NetworkConnectionType.OnlineBackupNetConnection);
			_networkConnectionRepository.Save(networkConnection, _userName);
			_openedNetworkConnections.Remove(networkConnection2.RemoteName);
			_includedFilesset.Exclude(networkConnection2.RemoteName);
			_openedNetworkConnections[networkConnection.RemoteName] = networkConnection;
			_includedFilesset.IncludeFolder(networkConnection.RemoteName, false);
			// The old name's protect item is kept only while the updated fileset still includes
			// that name.
			if (!_includedFilesset.Includes(networkConnection2.RemoteName))
			{
				ProtectManager.RemoveProtectItem(networkConnection2.RemoteName);
			}
			RefreshNodeCheckState(networkConnection.RemoteName);
		}

		/// <summary>
		/// Searches only root nodes and returns the first connection whose RemoteName matches,
		/// ignoring case.
		/// </summary>
		private TreeNode GetNodeByConnectionName(string connectionName)
		{
			foreach (TreeNode node in Nodes)
			{
				if (node.Tag is Engines.Backup.NetworkConnection && ((Engines.Backup.NetworkConnection)node.Tag).RemoteName.Equals(connectionName, StringComparison.OrdinalIgnoreCase))
				{
					return node;
				}
			}
			return null;
		}

		internal bool NewNetworkConnection(string user = null, string password = null)
		{
			Engines.Backup.NetworkConnection networkConnection = AddMappedDriveViewHelper.NewNetworkConnection(this, user, password);
			if (networkConnection != null)
			{
				// A connection already in the dictionary blocks the new one only if it is opened.
				// A closed one is replaced. The rejected new connection is disposed.
				if (_openedNetworkConnections.TryGetValue(networkConnection.RemoteName, out var value) && value.IsOpened)
				{
					ElriVia.Show(null, string.Format(Resources.BackupTreeView_NewNetworkConnection_Already_connected_to_, networkConnection.RemoteName), ElriViaButtons.OK, MessageBoxIcon.Asterisk);
					networkConnection.Dispose();
					return false;
				}
				SaveNewNetworkDrive(networkConnection);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Inserting at Nodes.Count - 1 places the new root just above the link node, which
		/// LoadStartNodes added last.
		/// </summary>
		private void SaveNewNetworkDrive(Engines.Backup.NetworkConnection newConnection)
		{
			AddNetworkNode(Nodes.Count - 1, newConnection);
			_networkConnectionRepository.Save(newConnection, _userName);
			_openedNetworkConnections[newConnection.RemoteName] = newConnection;
			_includedFilesset.IncludeFolder(newConnection.RemoteName, false);
			RefreshNodeCheckState(newConnection.RemoteName);
		}

		public bool IsSelectedNodeAddNewNetwork()
		{
			return SelectedNode == _addNetworkConnectionNode;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				components?.Dispose();
			}
			// Connections are disposed whatever the value of disposing.
			foreach (Engines.Backup.NetworkConnection value in _openedNetworkConnections.Values)
			{
				value.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Returns the helper's own PromptForUnc result, since TryAccessNetworkShare inverts it.
		/// </summary>
		public bool PromptForUnc(string filePath)
		{
			return !TryAccessNetworkShare(filePath);
		}
	}
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace DorbeVex.Client.Library.Core.FileTree
{
	public class FolderNode : Node
	{
		// NOTE: we can't use just name's hash because they are case insensitive
		private readonly IDictionary<string, Node> nodes = new
			Dictionary<string, Node>(10, StringComparer.OrdinalIgnoreCase);

		public FolderNode(string name, Node parent)
			: base(name, parent)
		{
		}

		public override Node Get(string nodeName)
		{
			Node node;
			return nodes.TryGetValue(nodeName, out node) ? node : null;
		}

		public override void Add(Node node)
		{
			if (node == null)
				throw new ArgumentNullException("node");

			// The dictionary throws ArgumentException on a key that is already present. This is
			// reported as a duplicate name.
			try
			{
				nodes.Add(node.Name, node);
			}
			catch (ArgumentException)
			{
				// already has the same item
				throw new Exceptions.DuplicatedNameException(
					string.Format(@"A folder with path '{0}' already contains an item named '{1}'", Path, node.Name));
			}
		}

		public override void Remove(Node node)
		{
			if (node == null)
				throw new ArgumentNullException("node");

			// Removal goes by name, ignoring case. The node's parent link is then cleared.
			nodes.Remove(node.Name);
			node.parent = null;
		}

		public override void Traverse(INodeVisitor visitor)
		{
			visitor.OnFolder(this);

			// go through child nodes
			if (!HasNodes)
				return;

			// Iterates a copied array, so the visitor may change this folder's children during
			// traversal.
			foreach (var node in Nodes)
				node.Traverse(visitor);
		}

		public override Node[] Nodes { get { return nodes.Values.ToArray(); } }

		public override bool HasNodes { get { return nodes.Count > 0; } }
	}
}

/*
 * Remembers which nodes have been fully loaded and which had only their containers loaded, and
 * keeps one version list per node. MarkLoaded moves a node out of the partial set, and Unload
 * forgets a node and its whole subtree in all three maps. Roots walks every recorded node with
 * this cache as the enumerator and collects the distinct top nodes it reports.
 */
using System;
using System.Collections.Generic;
using DorbeVex.Library.FileSystem;

namespace DorbeVex.Library.Core {
	public class StorageCache : INodeEnumerator {
		private readonly Dictionary<Node, string> nodes = new Dictionary<Node, string>();
		private readonly Dictionary<Node, string> partialNodes = new Dictionary<Node, string>();
		private readonly Dictionary<Node, List<NodeVersion>> cachedVersions = new Dictionary<Node, List<NodeVersion>>();
		private readonly object sync = new object();

		private List<Node> roots;

		public IEnumerable<Node> Roots {
			get {
				// Rebuilt on every read, so each call returns a fresh list.
				roots = new List<Node>();

				foreach(var root in nodes.Keys) root.EnumerateWith(this);
				foreach(var root in partialNodes.Keys) root.EnumerateWith(this);

				return roots;
			}
		}

		public List<NodeVersion> GetVersions(Node node) {
			List<NodeVersion> found;
			return cachedVersions.TryGetValue(node, out found) ? found : null;
		}

		public void SetVersions(Node node, List<NodeVersion> versions) {
			if(node == null) throw new ArgumentNullException("node");
			
			lock (sync) {
				// The first list stored for a node is kept; later calls for it are ignored.
				if(!cachedVersions.ContainsKey(node)) cachedVersions.Add(node, versions);
			}
		}

		public void MarkPartialLoaded(Node node) {
			if(partialNodes.ContainsKey(node)) return;

			partialNodes.Add(node, node.Name);
		}

		public void MarkLoaded(Node node) {
			if(partialNodes.ContainsKey(node)) partialNodes.Remove(node);
			
			if(!nodes.ContainsKey(node)) nodes.Add(node, node.Name);
		}

		public bool AreContainersLoadedFor(Node node) {
			// True only while the node is in the partial set; MarkLoaded takes it out.
			return partialNodes.ContainsKey(node);
		}

		public bool IsLoaded(Node node) {
			return nodes.ContainsKey(node);
		}

		void INodeEnumerator.OnDirectory(Node directory) {
			FindRoot(directory);
		}

		void INodeEnumerator.OnFile(Node file) {
			FindRoot(file);
		}

		void INodeEnumerator.OnSystem(Node system) {
			if(!roots.Contains(system)) roots.Add(system);
		}

		void INodeEnumerator.OnVolume(Volume volume) {
			if(!roots.Contains(volume.Parent)) roots.Add(volume.Parent);
		}

		void INodeEnumerator.OnStorage(Node storage) {}

		private void FindRoot(Node node) {
			var root = node.Root;
			if(root == null) return;

			if(root is Storage) {
				var currentNode = node;
				while(!root.Contains(currentNode) && currentNode != root) currentNode = currentNode.Parent;
				root = currentNode;
			}

			if(roots.Contains(root)) return;
			
			roots.Add(root);
		}

		public void Unload(Node node) {
			if(nodes.ContainsKey(node)) nodes.Remove(node);
			if(cachedVersions.ContainsKey(node)) cachedVersions.Remove(node);
			if(partialNodes.ContainsKey(node)) partialNodes.Remove(node);

			foreach(var child in node.Children) Unload(child);
		}
	}
}

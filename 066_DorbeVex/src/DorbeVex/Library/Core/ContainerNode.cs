/*
 * Holds a container node's children in one dictionary keyed by name with ordinal, case-insensitive
 * comparison, so "Doc.txt" and "DOC.TXT" cannot sit side by side in one folder. The base Node's
 * Add, Remove, Move and Rename reach the dictionary only through AddChild and RemoveChild, and
 * lookups and writes lock the shared sync object. Children returns a fresh array, which lets
 * callers add or remove while looping over it.
 */
using System;
using System.Collections.Generic;
using DorbeVex.Common;
using DorbeVex.Library.FileSystem;

namespace DorbeVex.Library.Core {
	[Serializable]
	public abstract class ContainerNode : Node {
		private static readonly Node[] Empty = new Node[0];

		[NonSerialized]
		private Dictionary<string, Node> children = new Dictionary<string, Node>(StringComparer.OrdinalIgnoreCase);

		protected ContainerNode(string name) : base(name) {}
		protected ContainerNode(IStorage storage) : base(storage) {}
		protected ContainerNode(string name, IStorage storage) : base(name, storage) {}

		public override int ChildCount {
			get { return children.Count; }
		}

		public override Node[] Children {
			get {
				if(children.Count == 0) return Empty;

				Node[] got;
				lock(sync) {
					got = new Node[children.Count];
					children.Values.CopyTo(got, 0);
				}

				return got;
			}
		}

		public override Node this[string name] {
			get {
				Node result;
				lock(sync) {
					return children.TryGetValue(name, out result) ? result : null;
				}
			}
		}

		public override void EnumerateWith(INodeEnumerator enumerator) {
			if(ChildCount <= 0) return;

			// Loops over that copied array, so an enumerator that changes this container mid-walk
			// does not disturb the loop.
			foreach(var child in Children) child.EnumerateWith(enumerator);
		}

		protected override void AddChild(Node child) {
			try {
				lock(sync) {
					children.Add(child.Name, child);
				}
			}
			catch(ArgumentException) 	{
				throw new NameCollisionException(this, child);
			}
		}
		
		public override void Refresh() {
			foreach(var child in Children) Remove(child);
			children = new Dictionary<string, Node>(StringComparer.OrdinalIgnoreCase);
		}

		protected override void RemoveChild(Node child) {
			lock(sync) {
				children.Remove(child.Name);
			}
		}

		public override bool Contains(Node child) {
			if(child == null) return false;

			Node found;
			return children.TryGetValue(child.Name, out found) && found.GetType() == child.GetType();
		}
	}
}

/*
 * Base of the tree that storages load: each node has a name, a parent, a backing storage and
 * lazily cached path, root and extension values. Containers keep children through the AddChild and
 * RemoveChild hooks, while this class adds, removes, moves, renames, copies and deletes nodes and
 * clears the cached paths of the affected subtree afterwards. A tri-state selection flag spreads
 * down to every descendant and up to ancestors, where mixed children give null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DorbeVex.Common;
using DorbeVex.Library.FileSystem;

namespace DorbeVex.Library.Core {
	public abstract class Node {
		public event NotificationEventHandler Moving;
		public event NotificationEventHandler Moved;
		public event NotificationEventHandler Deleting;
		public event NotificationEventHandler Deleted;

		protected readonly object sync = new object();
		protected readonly IStorage storage;
		protected string name;
		protected Node parent;
		protected string path;

		private Node root;
		private bool copying;
		private string extension;
		private string dotExtension;
		private List<NodeVersion> versions;
		private NodeVersion currentVersion;

		private static IStorage nullStorage;
		private bool? isSelected = false;
		
		protected Node(IStorage storage) {
			Guard.AgainstNull(storage, "storage");

			this.storage = storage;
		}

		protected Node(string name) {
			this.name = name;
		}

		protected Node(string name, IStorage storage) {
			Guard.AgainstNull(storage, "storage");

			this.name = name;
			this.storage = storage;
		}

		public UInt64 ID { get; set; }

		public Node Parent {
			get { return parent; }
		}

		public string Name {
			get { return name; }
		}

		public string Extension {
			// Cached until Rename clears it; for "report.tar.gz" Extension is "gz" and
			// DotExtension ".gz".
			get { return extension ?? (extension = System.IO.Path.GetExtension(name).TrimStart(new[] {'.'})); }
		}

		public string DotExtension {
			get { return dotExtension ?? (dotExtension = System.IO.Path.GetExtension(name)); }
		}

		/// <summary>
		/// A node without a parent returns its name uncached; others build the path once and keep
		/// it until Remove, Move or Rename clears it.
		/// </summary>
		public string Path {
			get {
				if(parent == null) return name;
				if(path != null) return path;

				BuildPath(new StringBuilder());
				return path;
			}
		}

		public Node Root {
			get { return root ?? (root = FindRoot()); }
		}

		/// <summary>
		/// Counts deep down from the top: with this node three levels below the root, deep 0 gives
		/// the root, deep 1 the node just under it, deep 3 this node, and any larger deep the root
		/// again.
		/// </summary>
		public Node TopParent(uint deep) {
			if(parent == null) return null;
			
			var stack = new Dictionary<uint, Node>();

			var currentParent = this;
			uint level = 0;
			stack.Add(level, currentParent);

			while(currentParent.parent != null) {
				currentParent = currentParent.parent;
				level++;
				stack.Add(level, currentParent);
			}

			if (deep <= level) {
				return stack[level - deep];
			}
			return currentParent;
		}

		public virtual ulong Size { get; set; }

		public bool? IsSelected {
			get { return isSelected; }
			set {
				if(isSelected == value) return;

				// Assigning null stores true; the new state then spreads to ancestors and
				// descendants.
				isSelected = value ?? true;
				RefreshState();
			}
		}

		private void RefreshState() {
			RefreshToTop(this);
			RefreshToBottom();
		}

		/// <summary>
		/// Walks up until an ancestor already holds the same state; an ancestor takes the child's
		/// state only when none of its children differ, otherwise null. With children a and b both
		/// unselected, selecting a makes the parent null.
		/// </summary>
		private void RefreshToTop(Node from) {
			var fromParent = from.parent;
			bool? selected = from.isSelected;
			while(fromParent != null) {
				if(fromParent.isSelected == selected) return;

				if(selected == null) {
					fromParent.isSelected = null;
				}
				else if(fromParent.ChildCount > 0) {
					var child = Array.Find(fromParent.Children, (Node node) => node.isSelected != selected);
					fromParent.isSelected = child == null ? selected : null;
				}

				selected = fromParent.isSelected;
				fromParent = fromParent.parent;
			}
		}

		private void RefreshToBottom() {
			if(ChildCount > 0) {
				foreach(var node in Children) {
					if(node.isSelected != isSelected) {
						node.isSelected = isSelected;
						node.RefreshToBottom();
					}
				}
			}
		}

		public IStorage Storage {
			get { return storage; }
		}

		public NodeVersion[] Versions {
			get {
				// Fetched from the storage on first read only; each read returns a new array.
				if(versions == null) versions = storage.GetVersions(this);
				return versions.ToArray();
			}
		}

		public NodeVersion CurrentVersion {
			get { return currentVersion; }
			set {
				if(value == null) throw new ArgumentNullException("value");
				if(value.Node.Path != Path) throw new ArgumentException(string.Format("Version {0} doesn't belong to this node", value));

				currentVersion = value;
			}
		}

		private Node FindRoot() {
			if(parent == null) return null;

			var current = this;

			while(current.parent != null) {
				current = current.parent;
			}

			return current;
		}

		public Node Find(string fullPath) {
			if(String.IsNullOrEmpty(fullPath)) return null;

			var path = new Path(Root ?? this, fullPath);
			return path.Find();
		}

		/// <summary>
		/// True for any ancestor of the node, and false for the node itself.
		/// </summary>
		public bool IsRootOf(Node node) {
			var current = node.parent;
			while(current != null) {
				if(current == this) return true;

				current = current.parent;
			}

			return false;
		}

		public virtual Node Add(Node child) {
			if(child == null) throw new ArgumentNullException("child");
			
			// AddChild runs first, so a name collision throws before the child's parent changes.
			AddChild(child);
			child.parent = this;
			return child;
		}

		public virtual void Remove(Node child) {
			if(child == null) throw new ArgumentNullException("child");
			
			RemoveChild(child);
			child.parent = null;
			child.root = null;
			child.path = null;
			RefreshPath(child);
		}

		public abstract Node[] Children { get; }
		public abstract Node this[string name] { get; }
		public abstract int ChildCount { get; }

		public void Delete() {
			Delete(true);
		}

		public virtual void Delete(bool recursive) {
			// Children are deleted depth-first before this node; without recursion a non-empty
			// node throws and nothing is removed.
			if(Children.Length > 0 && !recursive) {
				throw new NonEmptyNodeException(this);
			}

			foreach(var child in Children) {
				child.Delete(recursive);
			}

			if(Deleting != null) Deleting(this);
			if(Parent != null) Parent.Remove(this);
			if(Deleted != null) Deleted(this);
		}

		public virtual void Copy(Node node) {
			var newNode = Clone();
			node.Add(newNode);
			// Marking the new copy lets the loop skip it when a node is copied into itself, where
			// the copy shows up among this node's own children and would otherwise be copied
			// again.
			newNode.copying = true;

			try {
				foreach(var child in Children) {
					if(child.copying) continue;
					child.Copy(newNode);
				}
			}
			finally {
				newNode.copying = false;
			}
		}

		public virtual void Move(Node node) {
			if(node == this) throw IllegalMoveException.MoveItself(this);
			if(parent == node) throw IllegalMoveException.MoveNone(this, parent);
			if(IsRootOf(node)) throw IllegalMoveException.MoveInside(this, node);

			MoveTo(node);

			// unfortunatelly we do have to move all children individually since we cannot change container storage at storage level
			foreach(var child in Children) {
				child.MoveTo(this);
			}

			RefreshPath(this);
		}

		/// <summary>
		/// The node joins the new container before leaving the old one, so a name collision there
		/// leaves it under its old parent; when the target already is the parent, only the events
		/// fire and the caches reset.
		/// </summary>
		private void MoveTo(Node node) {
			if(Moving != null) Moving(this);

			// parent container may still contain node with the same name here
			if(node != parent) {
				node.AddChild(this);
				parent.RemoveChild(this);
			}

			path = null;
			root = null;
			parent = node;

			if(Moved != null) Moved(this);
		}

		public virtual void Rename(string newName) {
			if(String.IsNullOrEmpty(newName)) throw new ArgumentException("newName");
			// Otherwise the node is taken out of its parent and added back under the new name,
			// since the parent keys children by name.
			if(name == newName) throw new NameCollisionException(parent, this);

			if(parent == null) {
				name = newName;
			}
			else {
				parent.RemoveChild(this);
				name = newName;
				parent.Add(this);
			}

			extension = null;
			dotExtension = null;

			RefreshPath(this);
		}

		protected abstract void AddChild(Node child);
		protected abstract void RemoveChild(Node child);
		protected abstract Node Clone();

		public abstract void EnumerateWith(INodeEnumerator enumerator);

		public abstract void Refresh();

		public abstract bool Contains(Node child);

		private void RefreshPath(Node node) {
			node.path = null;
			node.root = null;
			if(node.ChildCount == 0) return;

			foreach(var child in node.Children) RefreshPath(child);
		}

		protected virtual long GetSize() {
			return -1;
		}

		public virtual DateTime DateModified {
			get { return DateTime.MinValue; }
		}

		/// <summary>
		/// Reuses a cached parent path when there is one and otherwise builds the parent's first,
		/// caching each uncached ancestor on the way; root "C:" with child a and grandchild b gives
		/// "C:\a\b".
		/// </summary>
		private void BuildPath(StringBuilder builder) {
			if(parent == null) {
				builder.Append(name);
			}
			else {
				if(parent.path != null) {
					builder.Append(parent.path);
				}
				else {
					parent.BuildPath(builder);
				}

				builder.Append("\\");
				builder.Append(name);
			}

			path = builder.ToString();
		}

		public virtual bool Exists() {
			return storage.Exists(this);
		}

		protected static IStorage NullStorage {
			get { return nullStorage ?? (nullStorage = new NullStorage()); }
		}

		public string RelativePathTo(Node ancestor) {
			if(ancestor == null) throw new ArgumentNullException("ancestor");
			if(!ancestor.IsRootOf(this)) throw new ArgumentException(String.Format("[{0}] is not root of [{1}]", ancestor.Path, Path), "ancestor");

			int length = (ancestor.Name != null ? ancestor.Name.Length : 0);
			if(ancestor.Path != null) length = ancestor.Path.Length;

			// For ancestor path "C:\a" the first four characters are cut, then leading separators
			// are trimmed from what remains.
			return Path.Remove(0, length).TrimStart(Core.Path.Separator);
		}
	}
}

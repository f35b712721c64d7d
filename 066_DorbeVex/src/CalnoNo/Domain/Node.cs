/*
 * Base of a named tree in which each node knows its parent and lazily caches its backslash-joined
 * Path and its Root. Add, Remove, Move and Rename change the structure through the subclass hooks
 * AddChild and RemoveChild. They then clear the cached path and root of the affected subtree, so
 * these are rebuilt on the next read. Delete and Move raise events around the change, and Copy
 * rebuilds a subtree from Clone copies.
 */
using System;
using System.Text;

namespace CalnoNo.Domain
{
	public abstract class Node
	{
		protected string name;
		protected Node parent;
		protected string path;
		private Node root;
		
		protected Node() { }
		
		protected Node(string name)
		{
			this.name = name;
		}
		
		#region Properties
		
		public Node Parent {
			get {
				return parent;
			}
		}
		
		public string Name {
			get {
				return name;
			}
		}
		
		public string Path {
			get {
				// A node without a parent uses its own name as its path, e.g. a root named C:
				// gives "C:", and a child "a" under it gives "C:\a".
				if (parent == null) return name;
				if (path != null) return path;
				BuildPath(new StringBuilder());
				return path;
			}
		}
		
		public Node Root {
			get {
				return root ?? (root = FindRoot());
			}
		}
		
		private Node FindRoot() {
			// A node without a parent reports null as its Root, not itself.
			if (parent == null) return null;
			Node root = this;
			while (root.parent != null) root = root.parent;
			return root;
		}
		
		#endregion
		
		public bool IsRootOf(Node node) {
			// Starts from node's parent, so a node never counts as the root of itself.
			for (Node current = node.parent; current != null; current = current.parent) {
				if (current == this) 
					return true;
			}
			return false;
		}
		
		public virtual Node Add(Node child)
		{
			if (child == null) throw new ArgumentNullException("child");
			AddChild(child);
			// Parent is set only after AddChild succeeds, so a name collision leaves the child
			// detached.
			child.parent = this;
			RefreshPath(child);
			return child;
		}
		
		public virtual void Remove(Node child)
		{
			if (child == null) throw new ArgumentNullException("child");
			RemoveChild(child);
			child.parent = null;
			child.root = null;
			RefreshPath(child);
		}
		
		public void Delete() {
			Delete(false);
		}
		
		public virtual void Delete(bool recursive) {
			
			// Without recursive, a node that has children throws before anything is removed. With
			// it, children are deleted depth-first before this node's events fire.
			if (Children.Length > 0 && recursive == false)
				throw new NonEmptyNodeException(this);
			
			foreach (Node child in Children)
				child.Delete(recursive);
			
			if (Deleting != null) Deleting(this);
			if (Parent != null) Parent.Remove(this);
			if (Deleted != null) Deleted(this);
			
		}
		
		public event NotificationEventHandler Moving;
		public event NotificationEventHandler Moved;
		public event NotificationEventHandler Deleting;
		public event NotificationEventHandler Deleted;
		
		public virtual void Copy(Node node) {
			Node copy = Clone();
			node.Add(copy);
			foreach (Node child in Children)
				child.Copy(copy);
		}
		
		public virtual void Move(Node node) {
			
			if (node == this)
				throw IllegalMoveException.MoveItself(this);
			
			if (parent == node)
				throw IllegalMoveException.MoveNone(this, parent);
			
			if (IsRootOf(node))
				throw IllegalMoveException.MoveInside(this, node);
			
			// MoveTo re-parents this node. The loop then calls MoveTo(this) on each child; since
			// node equals the child's parent, only its caches are reset and its events raised.
			MoveTo(node);
			
			foreach (Node child in Children)
				child.MoveTo(this);
			
			RefreshPath(this);
		}
		
		public virtual void Rename(string newName) {
			
			if (string.IsNullOrEmpty(newName)) 
				throw new ArgumentException("newName");
			
			if (name == newName)
				throw new NameCollisionException(parent, this);
			
			if (parent == null) {
				name = newName;
			} else {
				// The node is taken out under its old key before renaming. If re-adding under the
				// new name fails, the old name and entry are restored and the error is rethrown.
				parent.RemoveChild(this);
				string oldName = name;
				name = newName;
				try {
					parent.Add(this);
				} catch {
					name = oldName;
					parent.AddChild(this);
					throw;
				}
			}
			
			RefreshPath(this);
		}
		
		private void RefreshPath(Node node) {
			
			node.path = null;
			node.root = null;
			
			if (node.ChildCount == 0) return;
			
			foreach (Node child in node.Children)
				RefreshPath(child);
		}
		
		private void MoveTo(Node node) {
						
			if (Moving != null)
				Moving(this);
			
			if (node != parent)
			{
				node.AddChild(this);
				Parent.RemoveChild(this);
			}
			
			path = null;
			root = null;
			parent = node;
			
			if (Moved != null)
				Moved(this);
		}
		
		private void BuildPath(StringBuilder builder) {

			if (parent == null) {
				builder.Append(name);
			} else {
				if (parent.path != null) {
					 builder.Append(parent.path);
				} else {
					 parent.BuildPath(builder);
				}
				builder.Append(@"\");
				builder.Append(name);
			}
			
			path = builder.ToString();
		}
		
		protected virtual long GetSize() { return -1; }
		
		#region abstract members
		
		protected abstract void AddChild(Node child);
		protected abstract void RemoveChild(Node child);
		
		public abstract Node[] Children { get; }
		public abstract Node this[string name] { get; }
		public abstract int ChildCount { get; }
		public abstract long Size { get; }
		
		protected abstract Node Clone();
		
		#endregion
		
		public abstract bool Exists();
		public abstract void Visit(INodeVisitor visitor);
		
		protected object sync = new object();
	}
}

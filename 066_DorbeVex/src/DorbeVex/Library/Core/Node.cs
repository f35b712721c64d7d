/*
 * Models a tree of nodes: Node keeps name, parent, check state and versions, and caches its full
 * path and top node until a Remove, Move, Rename or Refresh clears them down the subtree.
 * ContainerNode stores children in a name-keyed, case-insensitive dictionary, so a node's name
 * must only change while it is detached from that dictionary. Storage is a top container that is
 * also the IStorage and an enumerator. StorageCache records which nodes are fully or partly loaded
 * and their cached versions. It rebuilds a list of roots by enumerating those nodes with itself as
 * the visitor. NodeFactoryImpl creates the concrete node types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DorbeVex.Client.Library.Core;
using DorbeVex.Common;
using DorbeVex.Library.FileSystem;
using DorbeVex.Client.Library.Core.FileSystem;

namespace DorbeVex.Library.Core
{
    public abstract class Node
    {
        #region Storage

        /// <summary>
        /// Source of versions and existence; the name-only constructor leaves it null, so Versions
        /// and Exists need one of the other constructors.
        /// </summary>
        protected readonly IStorage storage;

        #endregion Storage

        #region Children

        public abstract Node[] Children { get; }

        public abstract Node this[string name] { get; }

        public abstract int ChildCount { get; }

        protected abstract void AddChild(Node child);

        protected abstract void RemoveChild(Node child);

        protected abstract Node Clone();

        public abstract void EnumerateWith(INodeEnumerator enumerator);
        public abstract void Refresh();

        public abstract bool Contains(Node child);

        public abstract bool HasContainerNodes { get; }

        #endregion Children

        #region Move Event

        public event NotificationEventHandler Moving;

        public event NotificationEventHandler Moved;

        #endregion Move Event

        #region Delete Event

        public event NotificationEventHandler Deleting;

        public event NotificationEventHandler Deleted;

        #endregion Delete Event

        /// <summary>
        /// Also the key under which a ContainerNode parent stores this node, so only Rename, which
        /// re-keys, should change it while attached.
        /// </summary>
        protected string name;

        protected Node parent;

        /// <summary>
        /// Cached full path, null until first built; Remove, MoveTo and RefreshPath reset it.
        /// </summary>
        protected string path;

        /// <summary>
        /// Cached top node; it stays null for a node without a parent.
        /// </summary>
        private Node root;

        /// <summary>
        /// Set on a fresh clone while Copy fills it, so the loop in Copy can skip the clone when it
        /// lands inside the subtree being copied.
        /// </summary>
        private bool copying;

        private string extension;

        /// <summary>
        /// Filled from storage on the first read of Versions and kept from then on.
        /// </summary>
        private List<NodeVersion> versions;

        private NodeVersion currentVersion;

        /// <summary>
        /// Tri-state: null marks a parent whose children disagree.
        /// </summary>
        private bool? isChecked = false;

        private static IStorage nullStorage;

        /// <summary>
        /// Lock that ContainerNode takes around its child dictionary.
        /// </summary>
        protected object sync = new object();

        protected Node(IStorage storage)
        {
            Guard.AgainstNull(storage, "storage");

            this.storage = storage;
        }

        protected Node(string name)
        {
            this.name = name;
        }

        protected Node(string name, IStorage storage)
        {
            Guard.AgainstNull(storage, "storage");

            this.name = name;            
            this.storage = storage;
        }

        public ulong ID { get; set; }

        public Node Parent
        {
            get { return parent; }
        }

        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// The extension - without dot (ex: .txt will return txt)
        /// </summary>
        public string Extension
        {
            get
            {
                // For "report.txt" DotExtension is ".txt" and this returns "txt"; a name with no
                // extension gives "".
                if (!string.IsNullOrEmpty(DotExtension))
                    return DotExtension.TrimStart('.');
                return string.Empty;
            }
        }

        /// <summary>
        /// The dotted extension (ex: txt return .txt)
        /// </summary>
        public string DotExtension
        {
            // GetExtension returns only the last suffix ("a.tar.gz" gives ".gz"); an empty result
            // is cached too, and Rename clears the cache.
            get { return extension ?? (extension = global::System.IO.Path.GetExtension(name)); }
        }


        public string Path
        {
            // A parentless node's path is its name; otherwise the cached value is used or built,
            // e.g. "C:", "Users", "docs" give "C:\Users\docs".
            get
            {
                if (parent == null)
                    return name;
                if (path != null)
                    return path;
                BuildPath(new StringBuilder());
                return path;
            }
        }

        public Node Root
        {
            get { return root ?? (root = FindRoot()); }
        }

        /// <summary>
        /// Returns the ancestor that is deep levels below the top node: for c under b under a, deep
        /// 0 gives a and deep 1 gives b. A deep of 5 exceeds the chain and gives a, and a
        /// parentless node gives null.
        /// </summary>
        public Node TopParent(uint deep)
        {
            if (parent == null)
                return null;

            // Key is the distance from this node (0 is this node), so chain[i] is the top node.
            var chain = new Dictionary<uint, Node>();
            var current = this;
            uint i = 0;
            chain.Add(i, current);
            while (current.parent != null)
            {
                current = current.parent;
                i++;
                chain.Add(i, current);
            }

            if (deep <= i)
                return chain[i - deep];
            return current;
        }

        public virtual ulong Size { get; set; }

        public bool? IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value) return;

                // Assigning null stores true, so callers cannot set the mixed state; only
                // RefreshToTop makes parents null.
                isChecked = value ?? true;
                RefreshState();
            }
        }

        #region isChecked related methods

        private void RefreshState()
        {
            // Ancestors are updated first, then this value is pushed to every descendant.
            RefreshToTop(this);
            RefreshToBottom();
        }

        /// <summary>
        /// Climbs from the changed node and stops at the first ancestor already equal to the value
        /// coming up. A null value makes the parent null. Otherwise the parent takes the value when
        /// all its children share it, and null if any child differs. E.g. children true and false,
        /// then the false one set true: the parent becomes true and its own parent is checked next.
        /// </summary>
        private void RefreshToTop(Node from)
        {
            Node parent = from.parent;
            bool? selected = from.isChecked;

            while (parent != null)
            {
                if (parent.isChecked == selected)
                    return;

                if (selected == null)
                    parent.isChecked = null;
                else
                {
                    if (parent.ChildCount > 0)
                    {
                        Node[] children = parent.Children;
                        Node unmatch = Array.Find(children, child => child.isChecked != selected);
                        // If every child has the same value, set the same value to parent.
                        parent.isChecked = unmatch == null ? selected : null;
                    }
                }

                selected = parent.isChecked;
                parent = parent.parent;
            }
        }

        private void RefreshToBottom()
        {
            if (ChildCount > 0)
            {
                foreach (Node child in Children)
                {
                    // A child that already matches is not descended into, so its subtree is
                    // assumed to match as well.
                    if (child.isChecked != isChecked)
                    {
                        child.isChecked = isChecked;
                        child.RefreshToBottom();
                    }
                }
            }
        }

        #endregion isChecked related methods

        public IStorage Storage
        {
            get { return storage; }
        }

        public NodeVersion[] Versions
        {
            get
            {

                if (versions == null)
                {
                    versions = storage.GetVersions(this);
                }

                // A new array on each read, so callers cannot alter the cached list through it.
                return versions.ToArray();
            }
        }

        public NodeVersion CurrentVersion
        {
            get { return currentVersion; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Ownership is decided by comparing path strings, not node references.
                if (value.Node.Path != Path)
                {
                    throw new ArgumentException(string.Format("Version {0} doesn't belong to this node", value));
                }
                currentVersion = value;
            }
        }

        private Node FindRoot()
        {
            if (parent == null)
                return null;

            var root = this;
            while (root.parent != null)
                root = root.parent;

            return root;
        }

        public Node Find(string fullPath)
        {
            if (string.IsNullOrEmpty(fullPath)) return null;

            // Resolution starts at the top of the tree, or at this node if it has no parent,
            // whichever node Find is called on.
            return new Path(Root ?? this, fullPath).Find();
        }

        /// <summary>
        /// True when this node is any proper ancestor of node, not only its top; a node is not its
        /// own root.
        /// </summary>
        public bool IsRootOf(Node node)
        {
            for (Node p = node.parent; p != null; p = p.parent)
                if (p == this)
                    return true;

            return false;
        }

        public virtual Node Add(Node child)
        {
            if (child == null)
                throw new ArgumentNullException("child");

            // AddChild runs first, so a name collision throws before the child's parent is
            // changed.
            AddChild(child);
            child.parent = this;
            return child;
        }

        public virtual void Remove(Node child)
        {
            if (child == null)
                throw new ArgumentNullException("child");

            // The parent's dictionary is keyed by the child's current name, so the name must not
            // change between Add and Remove.
            RemoveChild(child);
            child.parent = null;
            // Cached root and path belong to the old position and must be dropped, in the whole
            // subtree, once the node is detached.
            child.root = null;
            child.path = null;
            RefreshPath(child);
        }

        public void Delete()
        {
            Delete(true);
        }

        public virtual void Delete(bool recursive)
        {
            // Without recursive, any child makes this throw NonEmptyNodeException before anything
            // is deleted.
            if (Children.Length > 0 && !recursive)
            {
                throw new NonEmptyNodeException(this);
            }

            // Children are deleted depth-first, each raising its own events. ContainerNode's
            // Children is a copy, so removals during the loop do not disturb it.
            foreach (Node child in Children)
            {
                child.Delete(recursive);
            }

            if (Deleting != null) Deleting(this);

            // Deleted handlers run after detaching, so they see Parent as null.
            if (Parent != null) Parent.Remove(this);

            if (Deleted != null) Deleted(this);
        }

        public virtual void Copy(Node node)
        {
            // Clone is supplied by the subclass; this loop then copies each child into the clone.
            Node newNode = Clone();

            // Copying folder A into A itself adds clone A' as a child of A. When the loop reaches
            // A', its copying flag makes it skip.
            node.Add(newNode);
            newNode.copying = true;

            try
            {
                // A copy into this node or below it is skipped, so it is not copied again.
                foreach (Node child in Children)
                {
                    if (child.copying) continue;
                    child.Copy(newNode);
                }
            }
            finally
            {
                // Cleared in finally so an exception mid-copy does not leave the clone permanently
                // skipped.
                newNode.copying = false;
            }
        }

        public virtual void Move(Node node)
        {
            if (node == this)
            {
                // Three moves are rejected in turn: onto itself, onto its current parent, and into
                // its own subtree.
                throw IllegalMoveException.MoveItself(this);
            }

            if (parent == node)
            {
                throw IllegalMoveException.MoveNone(this, parent);
            }

            if (IsRootOf(node))
            {
                throw IllegalMoveException.MoveInside(this, node);
            }

            MoveTo(node);

            // MoveTo(this) with an unchanged parent skips re-keying; it only raises Moving and
            // Moved on each direct child and clears its caches.
            foreach (Node child in Children)
                child.MoveTo(this);
            // Deeper descendants get no events but still have their cached path and root cleared
            // here.
            RefreshPath(this);
        }

        private void MoveTo(Node node)
        {
            // Send Moving event        
            if (Moving != null) Moving(this);

            if (node != parent)
            {
                // The node is added to the target before leaving its old parent, so a name
                // collision at the target throws while the node is still where it was.
                node.AddChild(this);
                parent.RemoveChild(this);
            }

            // Caches are cleared before parent changes, so the next Path or Root read rebuilds
            // from the new position.
            path = null;
            root = null;
            parent = node;

            // Send Moved event
            if (Moved != null) Moved(this);
        }

        public virtual void Rename(string newName) 
        {
            if (string.IsNullOrEmpty(newName))
            {
                throw new ArgumentException("newName");
            }

            // Renaming to the identical name is treated as a collision.
            if (name == newName)
            {
                throw new NameCollisionException(parent, this);
            }

            if (parent == null)
            {
                name = newName;
            }
            else
            {
                // The lookup ignores case in ContainerNode, so "a.txt" to "A.txt" finds this node
                // itself and is allowed.
                Node existing = parent[newName];
                if (existing != null && existing != this)
                {
                    throw new NameCollisionException(parent, this);
                }
                // Removing under the old key, renaming, then Add under the new key keeps the
                // parent's dictionary keyed by the current name.
                parent.RemoveChild(this);
                name = newName;
                parent.Add(this);
            }

            extension = null;
            RefreshPath(this);
        }

        /// <summary>
        /// Clears the cached path and root on the node and, recursively, on every descendant.
        /// </summary>
        private void RefreshPath(Node node)
        {
            node.path = null;
            node.root = null;
            
            if (node.ChildCount == 0)
            {
                return;
            }

            foreach (var childNode in node.Children)
            {
                RefreshPath(childNode);
            }
        }

        protected virtual long GetSize()
        {
            return -1;
        }

        public virtual DateTime DateModified
        {
            get { return DateTime.MinValue; }
        }

        /// <summary>
        /// Recurses upward until a parent with a cached path or the top node, caching each
        /// ancestor's path on the way back down. For a\b\c with nothing cached, a.path is "a", then
        /// b.path is "a\b", then c.path is "a\b\c".
        /// </summary>
        private void BuildPath(StringBuilder builder)
        {
            if (parent == null)
            {
                builder.Append(name);
            }
            else
            {
                if (parent.path != null)
                {
                    builder.Append(parent.path);
                }
                else
                {
                    parent.BuildPath(builder);
                }
                builder.Append(@"\");
                builder.Append(name);
            }

            path = builder.ToString();
        }

        public virtual bool Exists()
        {
            return storage.Exists(this);
        }

        protected static IStorage NullStorage
        {
            // One NullStorage instance is shared by every node that asks for it, created on first
            // use.
            get { return nullStorage ?? (nullStorage = new NullStorage()); }
        }

        public string RelativePathTo(Node ancestor)
        {
            if (ancestor == null)
            {
                throw new ArgumentNullException("ancestor");
            }

            // The ancestor must be a proper ancestor, else an ArgumentException is thrown.
            if (!ancestor.IsRootOf(this))
            {
                throw new ArgumentException(string.Format("[{0}] is not root of [{1}]", ancestor.Path, Path), "ancestor");
            }

            int oldPathLength = ancestor.Name != null ? ancestor.Name.Length : 0;            
            if (ancestor.Path != null)
            {
                oldPathLength = ancestor.Path.Length;
            }

            // With ancestor "C:\Users" and this "C:\Users\docs\a.txt", 8 characters are cut and
            // the leading separator trimmed, giving "docs\a.txt".
            return Path.Remove(0, oldPathLength).TrimStart(Core.Path.Separator);
        }
    }


    /// <summary>
    /// Node that owns children in a dictionary keyed by name, ignoring case, and guarded by the
    /// inherited sync lock. Lookups return null when absent, and duplicate names raise
    /// NameCollisionException.
    /// </summary>
    [Serializable]
    public abstract class ContainerNode : Node
    {
        /// <summary>
        /// Case-insensitive keys mean "Doc.txt" and "doc.txt" cannot both be children of one
        /// container.
        /// </summary>
        [NonSerialized]
        private Dictionary<string, Node> children = new Dictionary<string, Node>(StringComparer.OrdinalIgnoreCase);

        protected ContainerNode(string name) : base(name) { }

        protected ContainerNode(IStorage storage) : base(storage) { }

        protected ContainerNode(string name, IStorage storage) : base(name, storage) { }

        public override int ChildCount
        {
            get { return children.Count; }
        }

        public override Node[] Children
        {
            get
            {
                // Childless containers share one empty array; otherwise a copy is taken under the
                // lock.
                if (children.Count == 0)
                    return Empty;

                Node[] result;

                lock (sync)
                { 
                    result = new Node[children.Count];
                    children.Values.CopyTo(result, 0);
                }

                return result;

            }
        }

        public override Node this[string name]
        {
            get
            {
                Node node;
                lock (sync)
                {
                    if (!children.TryGetValue(name, out node))
                    {
                        return null;
                    }
                }
                return node;
            }
        }

        /// <summary>
        /// The container itself reports nothing to the enumerator; subclasses such as System and
        /// Storage call their hook before this. Break is checked before each child, so setting it
        /// stops the walk between children.
        /// </summary>
        public override void EnumerateWith(INodeEnumerator enumerator)
        {
            if (ChildCount <= 0)
                return;

            foreach (Node child in Children)
            {
                if (enumerator.Break)
                    break;

                child.EnumerateWith(enumerator);
            }
        }

        public override bool HasContainerNodes
        {
            // True when at least one direct child is itself a ContainerNode.
            get { return children.Count != 0 && children.Values.OfType<ContainerNode>().Any(); }
        }

        protected override void AddChild(Node child)
        {
            try
            {
                lock (sync)
                    children.Add(child.Name, child);
            }
            catch (ArgumentException)
            {
                // The dictionary's duplicate-key ArgumentException becomes a
                // NameCollisionException naming this container and the child.
                throw new NameCollisionException(this, child);
            }
        }

        public override void Refresh()
        {
            // Each child goes through Remove, so its parent and caches are cleared before the
            // dictionary is replaced.
            foreach (Node node in Children)
                Remove(node);

            children = new Dictionary<string, Node>(StringComparer.OrdinalIgnoreCase);
        }

        protected override void RemoveChild(Node child)
        {
            lock (sync)
                children.Remove(child.Name);
        }

        public override bool Contains(Node child)
        {
            if (child == null)
                return false;

            Node o;
            // Matches by name, ignoring case, and by exact runtime type, not by reference, so a
            // file and a folder of the same name do not match.
            return children.TryGetValue(child.Name, out o) && (o.GetType() == child.GetType());
        }

        private static readonly Node[] Empty = new Node[0];
    }


    /// <summary>
    /// Tracks per node whether it is fully or only partly loaded, together with its cached
    /// versions. Roots are found by enumerating the tracked nodes with this object as the
    /// enumerator.
    /// </summary>
    public class StorageCache : INodeEnumerator
    {
        public IEnumerable<Node> Roots
        {
            get
            {
                // Rebuilt on every read: each tracked node is enumerated and the callbacks below
                // add roots without duplicates.
                roots = new List<Node>();
                foreach (var node in nodes.Keys)
                {
                    node.EnumerateWith(this);
                }
                foreach (var node in partialNodes.Keys)
                {
                    node.EnumerateWith(this);
                }
                return roots;
            }
        }

        private List<Node> roots;

        /// <summary>
        /// Fully loaded nodes; the value is the node's name at the time it was marked.
        /// </summary>
        private readonly Dictionary<Node, string> nodes = new Dictionary<Node, string>();

        private readonly Dictionary<Node, string> partialNodes = new Dictionary<Node, string>();

        private readonly Dictionary<Node, List<NodeVersion>> cachedVersions = new Dictionary<Node, List<NodeVersion>>();

        public List<NodeVersion> GetVersions(Node node)
        {
            List<NodeVersion> result;
            // Returns null, not an empty list, when nothing is cached for the node.
            return cachedVersions.TryGetValue(node, out result) ? result : null;
        }

        public void SetVersions(Node node, List<NodeVersion> versions)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            // The first list stored for a node wins; later calls are ignored until Unload removes
            // the entry.
            lock (sync)
                if (!cachedVersions.ContainsKey(node))
                {
                    cachedVersions.Add(node, versions);
                }
        }

        private readonly object sync = new object();

        public void MarkPartialLoaded(Node node)
        {
            if (partialNodes.ContainsKey(node))
                return;

            partialNodes.Add(node, node.Name);
        }

        public void MarkLoaded(Node node)
        {
            // Marking a node fully loaded takes it out of the partial set.
            if (partialNodes.ContainsKey(node))
                partialNodes.Remove(node);

            if (nodes.ContainsKey(node))
                return;

            nodes.Add(node, node.Name);
        }

        public bool AreContainersLoadedFor(Node node)
        {
            // Checks only the partial set, so a node marked fully loaded returns false here.
            return partialNodes.ContainsKey(node);
        }

        public bool IsLoaded(Node node)
        {
            return nodes.ContainsKey(node);
        }

        void INodeEnumerator.OnDirectory(Node directory)
        {
            FindRoot(directory);
        }

        void INodeEnumerator.OnFile(Node file)
        {
            FindRoot(file);
        }

        void INodeEnumerator.OnSystem(Node system)
        {
            if (!roots.Contains(system))
            {
                roots.Add(system);
            }
        }

        void INodeEnumerator.OnVolume(Volume volume)
        {
            // A volume contributes its parent as the root, not itself.
            if (!roots.Contains(volume.Parent))
            {
                roots.Add(volume.Parent);
            }
        }

        /// <summary>
        /// The storage itself is never added as a root.
        /// </summary>
        void INodeEnumerator.OnStorage(Node storage)
        {

        }

        public bool Break
        {
            // Always false, so Roots enumerations visit every node.
            get { return false; }
        }

        /// <summary>
        /// Adds the node's top node, or nothing for a parentless node. When the top is a Storage,
        /// it climbs to the first node the storage directly contains. For storage S, system X,
        /// volume V, folder D: D and V do not match, X does, so X is added.
        /// </summary>
        private void FindRoot(Node node)
        {
            Node root = node.Root;
            if (root == null)
            {
                return;
            }
            if (root is Storage)
            {
                Node wanted = node;
                while(!root.Contains(wanted) && wanted != root)
                {
                    wanted = wanted.Parent;    
                }

                root = wanted;
            }

            if (!roots.Contains(root))
            {
                roots.Add(root);
            }
        }

        /// <summary>
        /// Removes the node and its whole subtree from the loaded, partial and version records.
        /// </summary>
        public void Unload(Node node)
        {
            if (nodes.ContainsKey(node))
                nodes.Remove(node);
            if (cachedVersions.ContainsKey(node))
                cachedVersions.Remove(node);
            if (partialNodes.ContainsKey(node))
                partialNodes.Remove(node);
            foreach (var child in node.Children)
                Unload(child);
        }
    }

    /// <summary>
    /// Top container that is also the IStorage for the tree and an enumerator. Its own storage is
    /// the shared NullStorage and its name is empty; the abstract members supply the real listing,
    /// search and versions.
    /// </summary>
    public abstract class Storage : ContainerNode, INodeEnumerator, IStorage
    {
        public abstract IEnumerable<Node> Get(Node parent);

        public abstract IEnumerable<Node> GetFiles(Node parent);

        public abstract IEnumerable<Node> GetDirectories(Node parent);

        public abstract bool Exists(Node node);

        public abstract ulong SizeOf(Node node);

        public abstract void OnDirectory(Node directory);

        public abstract void OnFile(Node file);

        public abstract void OnSystem(Node system);

        public abstract void OnVolume(Volume volume);

        public abstract void OnStorage(Node storage);

        public abstract bool Break { get; }

        public abstract void Refresh(Node node);

        public abstract List<NodeVersion> GetVersions(Node node);

        public abstract Node Search(SearchRequest searchRequest);

        protected readonly INodeFactory factory;

        protected Storage(INodeFactory factory) : base(NullStorage)
        {
            Guard.AgainstNull(factory, "factory");

            this.factory = factory;
            name = string.Empty;
        }

        public override void EnumerateWith(INodeEnumerator enumerator)
        {
            // Reports itself through OnStorage before its children are enumerated.
            enumerator.OnStorage(this);
            base.EnumerateWith(enumerator);
        }
    }

    /// <summary>
    /// Each method returns a new File, Directory, Volume or System built from the given name and
    /// storage.
    /// </summary>
    public class NodeFactoryImpl : INodeFactory
    {
        public Node NewFile(string name, Storage storage)
        {
            return new File(name, storage);
        }

        public Node NewDirectory(string name, Storage storage)
        {
            return new Directory(name, storage);
        }

        public Node NewVolume(string name, Storage storage)
        {
            return new Volume(name, storage);
        }

        public Node NewSystem(string name, Storage storage)
        {
            return new System(name, storage);
        }
    }
}

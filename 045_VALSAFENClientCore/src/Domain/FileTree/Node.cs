namespace VALSAFEN.Client.Core.Domain.FileTree
{
    /// <summary>
    /// Base of the file tree: a node knows its name and parent, and its path is the names from the
    /// root down, joined by the tree's delimiter. Folders hold files and folders apart, so a file and
    /// a folder may share one name.
    /// </summary>
    public abstract class Node
    {
        protected readonly string name;

        protected internal Node parent;

        /// <summary>
        /// The node only points at its parent here; the parent lists it once it is added there.
        /// </summary>
        protected Node(string name, Node parent)
        {
            this.name = name;
            this.parent = parent;
        }

        public string Name
        {
            get { return name; }
        }

        public Node Parent
        {
            get { return parent; }
        }

        /// <summary>
        /// The root is named by the delimiter, so its children read "\a" and theirs "\a\b".
        /// </summary>
        public string Path
        {
            get
            {
                if (parent == null)
                {
                    return name;
                }

                var parentPath = parent.Path;
                return parentPath.EndsWith(TreeNodePath.delimiter)
                    ? parentPath + name
                    : parentPath + TreeNodePath.delimiter + name;
            }
        }

        public abstract bool IsContainer { get; }

        public abstract Node[] Nodes { get; }

        public abstract int NodesCount { get; }

        public abstract bool HasNodes { get; }

        public abstract Node Get(int index);

        public abstract Node GetFile(string nodeName);

        public abstract Node GetFolder(string nodeName);

        public abstract void Add(Node node);

        public abstract void Remove(Node node);

        public abstract void RemoveAll();

        public abstract void Traverse(INodeTraverser traverser);

        /// <summary>
        /// Takes the node out of its parent; the root, having none, stays.
        /// </summary>
        public void Delete()
        {
            if (parent != null)
            {
                parent.Remove(this);
            }
        }

        public override string ToString()
        {
            return Path;
        }
    }
}

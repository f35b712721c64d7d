/*
 * Parses a backslash-separated path relative to a root node and walks the node tree with it. The
 * constructor strips a trailing separator, remembering whether it marked a directory, and removes
 * the root's own path as a case-insensitive prefix before splitting the rest into segments. Find
 * and FindParent descend by name through each node's indexer, and Create adds any missing nodes
 * along the way.
 */
using DorbeVex.Common;

namespace DorbeVex.Library.Core
{
    public class Path
    {
        public static readonly char[] Separator = "\\".ToCharArray();
        private readonly Node root;

        private string path;

        private string[] subpathes;
        private int tail;
        private int start;
        private bool isAbsolute;
        private bool isDir;

        public Path(Node root, string path)
        {
            Guard.AgainstNull(root, "root");
            Guard.AgainstNullOrEmpty(path, "path");
            isDir = path.EndsWith("\\");
            path = path.TrimEnd(Separator);
            // Example: root path "C:\r" and "C:\R\a\b\" give isDir true, then "\a\b" once the
            // prefix is removed, then segments "", "a", "b" with tail 2 and start 0. The relative
            // "a\b" gives segments "a", "b" with tail 1 and start -1. In both cases the first
            // segment walked is the one after start.
            isAbsolute = path.ToLower().StartsWith(root.Path.ToLower());

            if (isAbsolute)
            {
                var rootLength = root.Path.Length;
                path = path.Substring(rootLength, path.Length - rootLength);
            }

            subpathes = path.Split(Separator);
            this.root = root;
            this.path = path;

            if (subpathes.Length == 0)
            {
                throw new InvalidPathException("Path not specified");
            }


            tail = subpathes.Length - 1;
            start = isAbsolute ? 0 : -1;
        }

        public string Name
        {
            get { return subpathes[tail]; }
        }

        /// <summary>
        /// True only for an absolute path equal to the root itself, whose remainder is empty and
        /// splits into one empty segment.
        /// </summary>
        public bool IsRoot
        {
            get
            {
                return start == tail && tail == 0;
            }
        }

        /// <summary>
        /// Walks to the segment before the last one. If a segment is missing, or the result is not
        /// a Directory, it throws PathNotFoundException carrying the path text.
        /// </summary>
        public Directory FindParent()
        {
            if (IsRoot)
            {
                throw InvalidPathException.RootDirectory();
            }

            var dir = Find(root, start, tail) as Directory;
            if (dir == null)
            {
                throw new PathNotFoundException(path);
            }

            return dir;
        }

        public Node Find()
        {
            if (IsRoot)
            {
                return root;
            }
            return Find(root, start, tail + 1);
        }

        /// <summary>
        /// Advances pos before each step and stops when pos reaches tail, so segments from start +
        /// 1 to tail - 1 are visited. A null child ends the walk and becomes the result.
        /// </summary>
        private Node Find(Node current, int pos, int tail)
        {
            if (++pos == tail || current == null)
            {
                return current;
            }
            return Find(current[subpathes[pos]], pos, tail);
        }

        public override string ToString()
        {
            return path;
        }

        public Node Create()
        {
            return Create(root, start, tail + 1);
        }

        /// <summary>
        /// Same walk as Find, but a missing segment is added to current before descending. Every
        /// missing intermediate segment becomes a Directory, and the last one becomes a File unless
        /// the original path ended with a backslash. New nodes take the parent's storage, and
        /// existing nodes are reused as found.
        /// </summary>
        private Node Create(Node current, int pos, int tail)
        {
            if (++pos == tail)
            {
                return current;
            }
            if (current[subpathes[pos]] == null)
            {
                Node csr;
                if(!isDir)
                {
                    csr = new File(subpathes[pos], current.Storage);
                }
                else
                {
                    csr = new Directory(subpathes[pos], current.Storage);
                }
                var node = csr;
                current.Add(pos + 1 == tail ? node : new Directory(subpathes[pos], current.Storage));
            }
            return Create(current[subpathes[pos]], pos, tail);
        }
    }
}

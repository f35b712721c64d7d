/*
 * Parses a backslash-separated path against a root node, then walks or extends the node tree along
 * it. The constructor splits the path into segments and sets start and tail. Find, FindParent and
 * Create then share one recursive walk that advances a position and stops at a given end index.
 */
using System;
using DorbeVex.Common;


namespace DorbeVex.Library.Core
{
	public class Path
	{
		private readonly Node root;
		private string path;

		readonly public static char[] Separator = "\\".ToCharArray();

		private string[] subpathes;
        private int tail;
		private int start;
		private bool isAbsolute;

		private bool isDir;

		public Path(Node root, string path)
		{
			Guard.AgainstNull(root, "root");
			Guard.AgainstNullOrEmpty(path, "path");

			// A trailing backslash marks the last segment as a directory for Create.
			isDir = path.EndsWith(@"\");

			path = path.TrimEnd(Separator);
			// The prefix test ignores case. For example, root C:\Sync with c:\sync\a\b.txt leaves
			// \a\b.txt, which splits into "", "a" and "b.txt", giving tail 2 and start 0.
			isAbsolute = path.ToLower().StartsWith(root.Path.ToLower());

		    if (isAbsolute)
            {
                int len = root.Path.Length;
                path = path.Substring(len, path.Length - len);
                if (len == 0 && !path.StartsWith(@"\"))
                {
                    path = string.Format(@"\{0}", path);
                }
            }

			subpathes = path.Split(Separator);
			this.root = root;
			this.path = path;
			if(subpathes.Length == 0)
				throw new InvalidPathException("Path not specified");
			this.tail = subpathes.Length - 1;
			// Relative paths have no leading empty segment, so a start of -1 makes the first
			// increment land on index 0; for example, a\b.txt gives tail 1.
			start = isAbsolute ? 0 : -1;
		}

		public string Name { get { return subpathes[tail]; } }
		public bool IsRoot
		{
			get
			{
				// True when an absolute path leaves a single segment once the root prefix is
				// removed, as the root's own path does.
				return start == tail && tail == 0;
			}
		}

		public Directory FindParent()
		{
			if (IsRoot)
				throw InvalidPathException.RootDirectory();

			Directory parent = Find(root, start, tail) as Directory;
			if (parent == null)
				throw new PathNotFoundException(path);

			return parent;
		}

        public Node Find()
        {
            if(IsRoot)
                return root;
            return Find(root, start, tail + 1);
        }
		
	    private Node Find(Node current, int pos, int tail)
        {
            // A missing segment makes the indexer return null, which then flows back out as the
            // result.
            if (++pos == tail || current == null)
                return current;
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

        private Node Create(Node current, int pos, int tail)
        {
            if (++pos == tail)
                return current;
            // Missing segments are added as directories, except the last, which becomes a File
            // unless the path ended with a backslash; new nodes share the parent's storage.
            if (current[subpathes[pos]] == null)
                current.Add(
                        pos + 1 == tail
                            ? (Node)(
                                isDir == false ?
                                new File(subpathes[pos], current.Storage)
                                : new Directory(subpathes[pos], current.Storage))
                            : new Directory(subpathes[pos], current.Storage)
                    );
			return Create(current[subpathes[pos]], pos, tail);
        }
	}

	internal class InvalidPathException : Exception
	{
		public InvalidPathException(string message) : base(message)
		{
		}

		public static InvalidPathException RootDirectory()
		{
			return new InvalidPathException("Can't proceed with root sync directory");
		}
	}

	internal class PathNotFoundException : Exception
	{
		public PathNotFoundException(string path) : base(path)
		{
		}
	}
}

/*
 * Parses a backslash-separated path relative to a root node, then walks or builds the tree along
 * it. The constructor strips outer separators and a leading root name and splits the rest into
 * segments. Find, FindParent and Create recurse through the child indexer, one segment per call.
 */
using System;

using DorbeVex.Common;

namespace CalnoNo.Domain
{
	internal class InvalidPathException : Exception
	{
		public InvalidPathException(string message) : base(message) { }

		public static InvalidPathException RootDirectory()
		{
			return new InvalidPathException("Can't proceed with root sync directory");
		}
	}
	
	internal class PathNotFoundException : Exception
	{
		public PathNotFoundException(string path) : base(path) { }
	}
	
	public class Path
	{
		readonly Node root;
		
		string path;
		string[] subpathes;
		
		int tail;
		int start;
		
		bool isAbsolute;
		bool isDir;
		
		public static readonly char[] Separator = new char[] { '\\' };
		
		public string Name {
			get {
				return subpathes[tail];
			}
		}
		
		public bool IsRoot {
			get {
				return start == tail && tail == 0;
			}
		}
				
		public Path(Node root, string path)
		{
            Guard.AgainstNull(root, "root");
            Guard.AgainstNullOrEmpty(path, "path");
			
			// A trailing backslash marks a directory; Create uses this to make the last segment a
			// Directory instead of a File.
			this.isDir = path.EndsWith("\\");
			this.path = path.Trim(Separator);
			
			// The root name must match ignoring case and be followed by a separator or the end, so
			// root "C" matches "C\x" but not "CD\x".
			isAbsolute = this.path.ToLower().StartsWith(root.Name.ToLower())
				&& (this.path.Length == root.Name.Length || this.path[root.Name.Length] == Separator[0]);
			
			if (isAbsolute) {
				int pos = root.Name.Length;
				this.path = this.path.Substring(pos, this.path.Length - pos);
			}
			
			subpathes = this.path.Split(Separator);
			
			this.root = root;
			
			if (subpathes.Length == 0)
				throw new InvalidPathException("Path not specified");
			
			tail = subpathes.Length - 1;
			// For an absolute "C:\a\b" under root "C:", the remainder "\a\b" splits into "", "a",
			// "b", and start 0 skips the empty first segment.
			start = isAbsolute ? 0 : -1;
		}
		
		/// <summary>
		/// Найти родителя, либо кинуть исключение. Не использовать для рута!
		/// </summary>
		public Directory FindParent(){
			
			if (IsRoot) throw InvalidPathException.RootDirectory();
			
			Directory result = Find(root, start, tail) as Directory;
			
			if (result == null)
				throw new PathNotFoundException(path);
			
			return result;
		}
		
		/// <summary>
		/// Найти ноду, либо вернуть null
		/// </summary>
		public Node Find(){
			
			if (IsRoot)
				return root;
			
			return Find(root, start, tail + 1);
		}
		
		Node Find(Node current, int pos, int tail){
			
			// pos is incremented before use, so the first lookup is at start+1; a null current
			// stops the walk and returns null.
			if (++pos == tail || current == null)
				return current;
			
			return Find(current[subpathes[pos]], pos, tail);
		}
		
		public override string ToString()
		{
			return path;
		}
		
		public Node Create() {
			return Create(root, start, tail + 1);
		}
		
		Node Create(Node current, int pos, int tail){
			
			if (++pos == tail)
				return current;
			
			if (current[subpathes[pos]] == null)
			{
				current.Add(pos + 1 != tail ? new Directory(subpathes[pos]) :
				            (!isDir ? new File(subpathes[pos]) : new Directory(subpathes[pos])));
			}
			
			return Create(current[subpathes[pos]], pos, tail);
		}
	}
}

/*
 * Sorts the nodes reported during an enumeration into four lists (files, directories, systems and
 * volumes), which callers read through the properties once enumeration is done. When an Explorer
 * is supplied, any directory, system or volume that its Storage does not yet hold is explored
 * before it is recorded. Files are never explored, and storage nodes are ignored.
 */
using System.Collections.Generic;
using DorbeVex.Client.Library.Core.FileSystem;
using DorbeVex.Library.Core;
using DorbeVex.Library.FileSystem;

namespace DorbeVex.Client.Library.Core.Enumerators
{
	public class NodeSeparator : INodeEnumerator
	{
		/// <summary>
		/// With no explorer, the callbacks only collect nodes and never explore anything.
		/// </summary>
		public NodeSeparator() : this(null)
		{
		}

		public NodeSeparator(Explorer explorer)
		{
			this.explorer = explorer;
		}

		#region INodeEnumerator Members

		void INodeEnumerator.OnDirectory(Node directory)
		{
			if (explorer != null && !explorer.Storage.Exists(directory))
				explorer.Explore(directory);

			dirs.Add(directory);
		}

		void INodeEnumerator.OnFile(Node file)
		{
			files.Add(file);
		}

		void INodeEnumerator.OnSystem(Node system)
		{
			if (explorer != null && !explorer.Storage.Exists(system))
				explorer.Explore(system);

			systems.Add(system);
		}

		void INodeEnumerator.OnVolume(Volume volume)
		{
			if (explorer != null && !explorer.Storage.Exists(volume))
				explorer.Explore(volume);

			volumes.Add(volume);
		}

		void INodeEnumerator.OnStorage(Node storage)
		{
		}

		public bool Break
		{
			get { return false; }
		}

		readonly Explorer explorer;

		public List<Node> Files
		{
			get { return files; }
		}

		readonly List<Node> files = new List<Node>();

		public List<Node> Dirs
		{
			get { return dirs; }
		}

		readonly List<Node> dirs = new List<Node>();

		public List<Node> Volumes
		{
			get { return volumes; }
		}

		readonly List<Node> volumes = new List<Node>();

		public List<Node> Systems
		{
			get { return systems; }
		}

		readonly List<Node> systems = new List<Node>();

		#endregion
	}
}

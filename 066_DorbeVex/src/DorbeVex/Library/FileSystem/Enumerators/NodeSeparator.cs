/*
 * A visitor that sorts the nodes it is shown into files, directories, volumes and systems. When
 * given an explorer, it asks it to explore any directory, volume or system that the explorer's
 * storage reports as missing before recording it. Storage nodes are ignored, and Break is always
 * false, so this visitor never stops an enumeration.
 */
using System.Collections.Generic;
using DorbeVex.Library.Core;
using DorbeVex.Client.Library.Core.FileSystem;

namespace DorbeVex.Library.FileSystem.Enumerators
{
    public class NodeSeparator: INodeEnumerator
    {
        private readonly Explorer explorer;
        private readonly List<Node> files = new List<Node>();
        private readonly List<Node> dirs = new List<Node>();       
        private readonly List<Node> volumes = new List<Node>();       
        private readonly List<Node> systems = new List<Node>();

        /// <summary>
        /// With a null explorer, as GrdStorage.Cache uses it, the separator only collects nodes.
        /// </summary>
        public NodeSeparator() : this(null)
        {
        }

        public NodeSeparator(Explorer explorer)
        {
            this.explorer = explorer;
        }
        
        void INodeEnumerator.OnDirectory(Node directory)
        {
            if (explorer != null && !explorer.Storage.Exists(directory))
            {
                explorer.Explore(directory);
            }            
            dirs.Add(directory);
        }

        void INodeEnumerator.OnFile(Node file)
        {
            files.Add(file);
        }

        void INodeEnumerator.OnSystem(Node system)
        {
            if (explorer != null && !explorer.Storage.Exists(system))
            {
                explorer.Explore(system);
            }
            systems.Add(system);
        }

        void INodeEnumerator.OnVolume(Volume volume)
        {
            if (explorer != null && !explorer.Storage.Exists(volume))
            {
                explorer.Explore(volume);
            }
            volumes.Add(volume);
        }

        void INodeEnumerator.OnStorage(Node storage)
        {
        }

        public bool Break { get { return false; } }

        public List<Node> Files { get { return files; } }
        public List<Node> Dirs { get { return dirs; } }
        public List<Node> Volumes { get { return volumes; } }
        public List<Node> Systems { get { return systems; } }
    }
}

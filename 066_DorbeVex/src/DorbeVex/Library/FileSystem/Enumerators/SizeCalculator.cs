/*
 * A tree-walk visitor that totals the sizes and the count of the file nodes it is shown. It
 * ignores directories, volumes, system nodes and storage nodes.
 */
using DorbeVex.Library.Core;
using DorbeVex.Client.Library.Core.FileSystem;

namespace DorbeVex.Library.FileSystem.Enumerators
{
    public class SizeCalculator : INodeEnumerator
    {
        private ulong size;
        private int filesTotal;

        void INodeEnumerator.OnDirectory(Node directory)
        {
        }

        void INodeEnumerator.OnFile(Node file)
        {
            size += file.Size;
            filesTotal++;
        }

        void INodeEnumerator.OnVolume(Volume volume)
        {
        }

        void INodeEnumerator.OnSystem(Node system)
        {
        }

        void INodeEnumerator.OnStorage(Node storage)
        {
        }

        /// <summary>
        /// Always false, so this visitor never cuts the walk short.
        /// </summary>
        public bool Break { get { return false; } }

        public ulong Size { get { return size; } }
        public int FilesTotal { get { return filesTotal; } }
    }
}

/*
 * Gathers file nodes during a node-tree enumeration, keeping every file that is not explicitly
 * unchecked. Only OnFile does any work, and Break is always false, so the walk is never cut short
 * and Files holds the result once enumeration ends.
 */
using System.Collections.Generic;
using DorbeVex.Client.Library.Core.FileSystem;
using DorbeVex.Library.Core;
using DorbeVex.Library.FileSystem;

namespace DorbeVex.Client.Library.Core.Enumerators
{
    public class CheckedFilesCollector : INodeEnumerator
    {
        private readonly List<Node> files = new List<Node>();

        #region INodeEnumerator Members

        void INodeEnumerator.OnDirectory(Node directory)
        {
        }

        void INodeEnumerator.OnFile(Node file)
        {
            // Skips a file only when IsChecked is false. A true or null (partially checked) value
            // is kept, so for the values true, null and false, two files are collected.
            if (!file.IsChecked.GetValueOrDefault() && file.IsChecked != null)
            {
                return;
            }

            files.Add(file);
        }

        void INodeEnumerator.OnSystem(Node system)
        {
        }

        void INodeEnumerator.OnVolume(Volume volume)
        {
        }

        void INodeEnumerator.OnStorage(Node storage)
        {
        }

        public bool Break
        {
            get { return false; }
        }

        #endregion

        public List<Node> Files { get { return files; } }
    }
}

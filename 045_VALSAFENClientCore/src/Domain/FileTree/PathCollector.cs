/*
 * Traverser that records the Path of each visited folder and file in two lists, in visit order.
 * After FolderNode.Traverse, a folder's path comes before those of its contents.
 */
using System.Collections.Generic;

namespace VALSAFEN.Client.Core.Domain.FileTree
{
    public class PathCollector : INodeTraverser
    {
        private readonly List<string> folders = new List<string>();
        private readonly List<string> files = new List<string>();

        public void OnFolder(Node folder)
        {
            folders.Add(folder.Path);
        }

        public void OnFile(Node file)
        {
            files.Add(file.Path);
        }

        public IEnumerable<string> Folders
        {
            get { return folders; }
        }

        public IEnumerable<string> Files
        {
            get { return files; }
        }
    }
}

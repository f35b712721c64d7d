using System;

namespace DorbeVex.Client.Library.Core.FileTree
{
    /// <summary>
    /// A filetree is built of file and folder items.
    /// <seealso cref="FiletreePrinter"/>
    /// <seealso cref="FileFolderCounter"/>
    /// </summary>
    public class Filetree
    {
        private readonly FiletreeItem _root = FiletreeItem.NewFolderItem("dummyroot", null);

        /// <summary>
        /// Adds a file item in the tree.
        /// </summary>
        /// <param name="file">file path</param>
        /// <exception cref="ArgumentNullException"><paramref name="file"/> </exception>
        /// <exception cref="Exceptions.DuplicatedNameException"> name already exists</exception>
        public void AddFile(string file)
        {
            if (string.IsNullOrEmpty(file)) throw new ArgumentNullException("file");

            var root = new FiletreeItemPath(file);
            root.CreateFile(_root);
        }

        /// <summary>
        /// Adds a folder item in the tree.
        /// </summary>
        /// <param name="folder">path</param>
        /// <exception cref="ArgumentNullException"><paramref name="folder"/> </exception>
        /// <exception cref="Exceptions.DuplicatedNameException"> name already exists</exception>
        public void AddFolder(string folder)
        {
            if (string.IsNullOrEmpty(folder)) throw new ArgumentNullException("folder");
            
            var root = new FiletreeItemPath(folder);
            root.CreateFolder(_root);
        }

        /// <summary>   Gets the roots. </summary>
        public FiletreeItem[] Roots { get { return _root.Items; } }
    }
}

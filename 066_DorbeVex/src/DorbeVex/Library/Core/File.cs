/*
 * Defines the leaf nodes of the node tree. TerminalNode answers every child query with nothing and
 * throws on adding or removing a child. File builds on it with a stored size and with date, length
 * and existence checks against the disk. File reads its disk data through one FileInfo that is
 * created lazily from Path.
 */
using System;
using System.Diagnostics;
using System.IO;
using DorbeVex.Client.Library.Core;
using DorbeVex.Common;
using DorbeVex.Library.FileSystem;


namespace DorbeVex.Library.Core
{
    [Serializable]
    public abstract class TerminalNode : Node
    {
        static readonly Node[] Empty = new Node[0];

        protected TerminalNode(IStorage storage) : base(storage) { }

        public override int ChildCount
        {
            get { return 0; }
        }

        public override Node[] Children
        {
            get { return Empty; }
        }

        /// <summary>
        /// Returning null rather than throwing means a path walk through a file ends with null
        /// instead of failing.
        /// </summary>
        public override Node this[string name]
        {
            get { return null; }
        }

        public override bool HasContainerNodes
        {
            get { return false; }
        }

        public override bool Contains(Node child)
        {
            return false;
        }

        protected override void AddChild(Node child)
        {
            throw new InvalidTerminalNodeOperationException("Can't add child to terminal node");
        }

        protected override void RemoveChild(Node child)
        {
            throw new InvalidTerminalNodeOperationException("Can't remove child from terminal node");
        }

        public override void Refresh()
        {}
    }

    [DebuggerDisplay("file:{Name} [{IsChecked}]")]
    public class File : TerminalNode
    {
        /// <summary>
        /// This is the assigned size, kept apart from the on-disk length that GetSize reads.
        /// </summary>
        private ulong size;

        FileInfo info;

        public File(string name) : this(name, NullStorage) { }

        public File(string name, IStorage storage) : base(storage)
        {
            if (String.IsNullOrEmpty(name))
                throw InvalidObjectNameException.EmptyName("File");

            this.name = name;
        }

        /// <summary>
        /// Only the name and storage carry over, so the copy's Size starts at zero.
        /// </summary>
        protected override Node Clone()
        {
            return new File(Name, storage);
        }

        public override ulong Size
        {
            get { return size; }
            set { size = value; }
        }

        public override DateTime DateModified
        {
            get {
                // Any failure is logged with the path and reported as DateTime.MinValue.
                try
                {
                    return Info.LastWriteTime;

                }
                catch (Exception ex)
                {
                    SysLog.Error(ex, "Unable to get LastWriteTime for file: [{0}]", Path);
                }
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Only a too-long path or a missing file is logged and turned into zero; other exceptions
        /// reach the caller.
        /// </summary>
        protected override long GetSize()
        {
            try
            {
                return Info.Length;
            }
            catch (PathTooLongException ex)
            {
                SysLog.Error(ex, "Unable to get file length, path to long: [{0}]", Path);
            }
            catch (FileNotFoundException ex)
            {
                SysLog.Error(ex, "Unable to find given file: [{0}]", Path);
            }
            return 0;
        }

        public override bool Exists()
        {
            return global::System.IO.File.Exists(Path);
        }

        public override void EnumerateWith(INodeEnumerator enumerator)
        {
            // Files have no children, so only this node is reported.
            enumerator.OnFile(this);
        }

        FileInfo Info
        {
            // The FileInfo is built on first use and reused by every later read.
            get { return info ?? (info = new FileInfo(Path)); }
        }
    }
}

/*
 * Represents a single file in the node tree, and its name must be non-empty. Disk facts such as
 * length and modification time come from a FileInfo that is created from the node's path on first
 * use and then reused. Enumeration reports only this node. The Size property is a separate stored
 * value that callers set and is not read from disk, whereas GetSize reads the length on disk.
 */
using System;
using System.Diagnostics;
using DorbeVex.Library.FileSystem;
using System.IO;
using DorbeVex.Common;
using CalnoNo.FileSystem;

namespace DorbeVex.Library.Core
{
    [DebuggerDisplay("file:{Name} [{IsSelected}]")]
    public class File : TerminalNode
    {
        ulong size;

        public File(string name)
            : this(name, NullStorage)
        {
        }

        public File(string name, IStorage storage)
            : base(storage)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw InvalidObjectNameException.EmptyName("File");
            }
            this.name = name;
        }

        protected override Node Clone()
        {
            return new File(Name, storage);
        }

        public override ulong Size
        {
            get
            {
                return size;
            }
            set
            {
                size = value;
            }
        }

        public override DateTime DateModified
        {
            get
            {
                return Info.LastWriteTime;
            }
        }

        /// <summary>
        /// Logs and returns 0 instead of throwing when the path is too long or the file is missing;
        /// any other exception still propagates.
        /// </summary>
        protected override long GetSize()
        {
            try
            {
                return Info.Length;
            }
            catch(PathTooLongException e)
            {
                SysLog.Error(e, "Unable to get file length, path to long: [{0}]", Path);
            }
            catch(FileNotFoundException e)
            {
                SysLog.Error(e, "Unable to find given file: [{0}]", Path);
            }
            return 0;
        }

        public override bool Exists()
        {
            return System.IO.File.Exists(Path);
        }

        private FileInfo info;

        /// <summary>
        /// A file has no children, so only OnFile is called.
        /// </summary>
        public override void EnumerateWith(INodeEnumerator enumerator)
        {
            enumerator.OnFile(this);
        }

        public string Extension
        {
            get { return System.IO.Path.GetExtension(Name); }
        }

        public DateTime LastWriteTime
        {
            get { return Info.LastWriteTime; }
        }

        /// <summary>
        /// Built from Path on first access and reused afterwards, so later reads go to the file
        /// that the path named at that first access.
        /// </summary>
        private FileInfo Info
        {
            get { return info ?? (info = new FileInfo(Path)); }
        }

    }
}

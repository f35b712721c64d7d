/*
 * Immutable event payload carrying a path and whether it names a file, both set once in the
 * constructor.
 */
using System;

namespace VALSAFEN.Client.Core.Engines
{
    public class ChangeStateEventArgs : EventArgs
    {
        public ChangeStateEventArgs(string path, bool isFile)
        {
            Path = path;
            IsFile = isFile;
        }

        public string Path
        {
            get; 
        }

        public bool IsFile
        {
            get;
        }
    }
}

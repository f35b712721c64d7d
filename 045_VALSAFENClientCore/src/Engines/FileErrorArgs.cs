/*
 * Mutable payload pairing a path with its exception; a handler may set ErrorHandled.
 */
using System;

namespace VALSAFEN.Client.Core.Engines
{
    public class FileErrorArgs : EventArgs
    {
        public string Path { get; set; }

        public Exception Exception { get; set; }

        public bool ErrorHandled { get; set; }
    }
}

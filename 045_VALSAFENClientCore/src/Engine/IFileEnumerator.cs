using System.Collections.Generic;
using VALSAFEN.Client.Core.Engine.Events;
using VALSAFEN.Client.Core.Engine.Filters;

namespace VALSAFEN.Client.Core.Engine
{
    /// <summary>
    /// Produces the files to back up from the given folders and single files.
    /// </summary>
    public interface IFileEnumerator
    {
        /// <summary>
        /// Lazy sequence. The filter and listener in use are those set when enumeration runs.
        /// </summary>
        IEnumerable<FileEntry> Enumerate(string[] folders, string[] files);
        IFileEventListener EventListener { get; set; }
        IFileFilter Filter { get; set; }
    }
}

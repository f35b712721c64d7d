/*
 * Yields data units as batches of read-only collections, and takes no arguments.
 */
using System.Collections.Generic;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Engines.Backup.FileFolder
{
    public interface ILockedFilesEnumerator
    {
        IEnumerable<IReadOnlyCollection<DataUnit>> Enumerate();
    }
}

/*
 * Sets chunk size and start point and receives each chunk's files and the end of listing.
 */
using System.Collections;

namespace Jalderia.ObjectModel
{
    public interface IFileTransferChunk
    {
        uint MaxFilesCount { get; }
        uint StartWith { get; }

        bool ChunkFinished(Hashtable volumesFiles);
        void EnumFinished();
    }
}

/*
 * Contract for extracting an archive into a directory: paths are set write-only, Start runs it,
 * and events, State and ErrorMessage report how it goes.
 */
using System;

namespace DorbeVex.Common
{
    public interface IUncompressable
    {
        string ArchiveFileName { set; }
        string DestinationDir { set; }
        UncompressState State { get; }

        event Action<long, long> Progress;
        event EventHandler Starting;
        event EventHandler Finished;

        void Start();
        string ErrorMessage { get; }
    }
}

/*
 * Compresses a file and extracts archives from a file or a stream into a directory, reporting
 * progress as two long values through the Progress event.
 */
using System;
using System.IO;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
    public interface IArchiver
    {
        event Action<long, long> Progress;

        void CompressFile(string initialFile, string finalFile);
        void ExtractFile(string initialFile, string finalDirectory);
        void ExtractFromStream(Stream stream, string finalDirectory, long size = 0);
    }
}

/*
 * Contract for compressing a file and for extracting an archive from a file or a stream into a
 * directory, with a progress event carrying two long values.
 */
using System;
using System.IO;

namespace DorbeVex.Common
{
    public interface IArchiver
    {
        event Action<long, long> Progress;

        void CompressFile(string initialFile, string finalFile);
        void ExtractFile(string initialFile, string finalDirectory);
        void ExtractFromStream(Stream stream, string finalDirectory, long size = 0);
    }
}

using System;
using VALSAFEN.Client.Core.Exceptions;

namespace VALSAFEN.Client.Core.SnapshotCreation
{
    /// <summary>
    /// There is no room on the snapshot folder's drive for the copy of a file.
    /// </summary>
    [Serializable]
    public class NotEnoughSpaceException : VALSAFENException
    {
        public NotEnoughSpaceException(string message, string path, long size)
            : base(message)
        {
            Path = path;
            Size = size;
        }

        public string Path { get; }

        public long Size { get; }
    }

    /// <summary>
    /// The snapshot copy of a file could not be made.
    /// </summary>
    [Serializable]
    public class SnapshotCreationException : VALSAFENException
    {
        public SnapshotCreationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

using System;
using System.IO;

namespace VALSAFEN.Client.Core.Engine.FS
{
    /// <summary>
    /// A file of the file system could not be opened; the cause is the inner exception.
    /// </summary>
    [Serializable]
    public class FileAccessException : IOException
    {
        public FileAccessException(string file, string message, Exception innerException)
            : base(string.Format("{0} ({1})", message, file), innerException)
        {
        }
    }
}

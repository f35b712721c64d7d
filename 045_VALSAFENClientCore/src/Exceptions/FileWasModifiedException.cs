/*
 * An exception raised with the FileEntryHash of a changed file, so a handler can read which entry
 * failed through the read-only property.
 */
using System;
using System.Runtime.Serialization;
using VALSAFEN.Client.Core.Engine;

namespace VALSAFEN.Client.Core.Exceptions
{
    [Serializable]
    public class FileWasModifiedException : Exception
    {
        private readonly FileEntryHash fileEntryHash;

        /// <summary>
        /// Deserialization constructor: it restores only the base Exception state, and
        /// fileEntryHash is not read from info.
        /// </summary>
        protected FileWasModifiedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public FileWasModifiedException(FileEntryHash fileEntryHash, string message) : base(message)
        {
            this.fileEntryHash = fileEntryHash;
        }

        public FileEntryHash FileEntryHash
        {
            get
            {
                return fileEntryHash;
            }
        }
    }
}

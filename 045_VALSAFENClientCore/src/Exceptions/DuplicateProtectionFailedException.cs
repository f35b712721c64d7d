/*
 * Protection failure that carries the FileEntryHash of the duplicate item. Item is set only by the
 * public constructor.
 */
using System;
using System.Runtime.Serialization;
using VALSAFEN.Client.Core.Engine;

namespace VALSAFEN.Client.Core.Exceptions
{
    [Serializable()]
    public class DuplicateProtectionFailedException : ProtectionFailedException
    {
        private readonly FileEntryHash item;
        protected DuplicateProtectionFailedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public DuplicateProtectionFailedException(FileEntryHash item)
        {
            this.item = item;
        }

        public FileEntryHash Item
        {
            get { return item; }
        }
    }
}

/*
 * Serializable VALSAFENException subtype with no members of its own, only the standard
 * constructors: parameterless, message, message plus inner exception, and a protected
 * deserialization constructor.
 */
using System;
using System.Runtime.Serialization;
using VALSAFEN.Client.Core.Exceptions;

namespace DorbeVex.Client.Library.Exceptions
{
    [Serializable]
    public class NotEnoughFreeSpaceException : VALSAFENException
    {
        public NotEnoughFreeSpaceException()
        {
        }

        public NotEnoughFreeSpaceException(string message) : base(message)
        {
        }

        public NotEnoughFreeSpaceException(string message, Exception inner) : base(message, inner)
        {
        }

        protected NotEnoughFreeSpaceException(SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
    }
}

/*
 * An ApplicationException subtype with parameterless and message constructors. Its protected
 * constructor lets serialization rebuild the [Serializable] instance from SerializationInfo.
 */
using System;
using System.Runtime.Serialization;

namespace DorbeVex.Common.Exceptions
{
    [Serializable]
    public class ApplicationShutdownException : ApplicationException
    {
        public ApplicationShutdownException()
        {
        }

        public ApplicationShutdownException(string message) : base(message)
        {
        }

        protected ApplicationShutdownException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}

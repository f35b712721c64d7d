/*
 * Exception for job runner failures, with message and inner-exception constructors; the
 * Serializable attribute and the protected SerializationInfo constructor let it round-trip through
 * binary serialization.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Exceptions
{
    [Serializable]
    public class JobRunnerFailedException : Exception
    {
        public JobRunnerFailedException(string message) : base(message)
        {
        }

        public JobRunnerFailedException(string message, Exception inner) : base(message, inner)
        {
        }

        protected JobRunnerFailedException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
    }
}

/*
 * Declares a serializable exception derived from RestransferException, with message,
 * inner-exception and serialization constructors that each pass their arguments unchanged to the
 * base class.
 */
using System;
using System.Runtime.Serialization;
using VALSAFEN.Client.Core.Exceptions;

namespace VALSAFEN.Plugins.Uploader.S3Cloud.Exceptions
{
    [Serializable]
    public class S3WebException : RestransferException
    {
        public S3WebException(string message) : base(message)
        {
        }

        public S3WebException(string message, Exception inner) : base(message, inner)
        {
        }

        protected S3WebException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}

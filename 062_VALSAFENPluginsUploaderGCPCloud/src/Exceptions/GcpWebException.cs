/*
 * Declares a serializable exception type based on RestransferException; each constructor passes
 * its arguments unchanged to the matching base constructor.
 */
using VALSAFEN.Client.Core.Exceptions;
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Plugins.Uploader.GCPCloud.Exceptions
{
    [Serializable]
    public class GcpWebException : RestransferException
    {
        public GcpWebException(string message) : base(message)
        {
        }

        public GcpWebException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Used during deserialization; this type adds no fields, so the base constructor restores
        /// all state.
        /// </summary>
        protected GcpWebException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}

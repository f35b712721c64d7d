/*
 * An ApplicationException subtype with a message, an optional inner exception kept as
 * InnerException, and a protected deserialization constructor.
 */
using System;
using System.Runtime.Serialization;

namespace DorbeVex.Common.Exceptions
{
    [Serializable]
    public class ConfigurationProtectionException : ApplicationException
    {
        public ConfigurationProtectionException(string message) : base(message) { }
        public ConfigurationProtectionException(string message, Exception ex) : base(message, ex) { }
        protected ConfigurationProtectionException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}

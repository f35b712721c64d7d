/*
 * An ApplicationException that names a corrupted setting. Both public constructors build the same
 * fixed message around the key name and store it for KeyName. The second constructor also keeps
 * the cause as InnerException.
 */
using System;
using System.Runtime.Serialization;

namespace DorbeVex.Common.Exceptions
{
    [Serializable]
    public class CorruptedConfigurationException : ApplicationException
    {
        /// <summary>
        /// This holds the setting name formatted into the message, returned unchanged by KeyName.
        /// </summary>
        private readonly string keyName;
        public CorruptedConfigurationException(string keyName) :
            base(string.Format("The value of the setting '{0}' has been corrupted, and will need to be changed to a valid value.",
                               keyName)) { this.keyName = keyName; }

        public CorruptedConfigurationException(string keyName, Exception inner) :
            base(string.Format("The value of the setting '{0}' has been corrupted, and will need to be changed to a valid value.",
                               keyName),
                 inner)
        { this.keyName = keyName; }

        protected CorruptedConfigurationException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public string KeyName { get { return keyName; } }
    }
}

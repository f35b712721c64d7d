using System;

namespace DorbeVex.ObraLio.Exceptions
{
    /// <summary>
    /// Exception to be thrown when backup policy was not found.
    /// </summary>
    [Serializable]
    public class BackupPolicyNotFoundException : Exception
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public BackupPolicyNotFoundException() { }
        /// <summary>
        /// Constructor to set exception message.
        /// </summary>
        /// <param name="message">Exception message.</param>
        public BackupPolicyNotFoundException(string message) : base(message) { }
        /// <summary>
        /// Constructor to set exception message and inner exception.
        /// </summary>
        /// <param name="message">Exception message.</param>
        /// <param name="inner">Inner exception.</param>
        public BackupPolicyNotFoundException(string message, Exception inner) : base(message, inner) { }
        /// <summary>
        /// Constructor for serialization support.
        /// </summary>
        /// <param name="info">System serialization info.</param>
        /// <param name="context">System streaming context.</param>
        protected BackupPolicyNotFoundException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}

using System;

namespace DorbeVex.ObraLio.Exceptions
{
    /// <summary>
    /// The serialization attribute and constructor let this exception cross serialization
    /// boundaries with its message and inner exception intact.
    /// </summary>
    [Serializable]
    /// <summary>
    /// Exception to be thrown when account was not found on local machine.
    /// </summary>
    public class AccountNotFoundException : Exception
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public AccountNotFoundException() { }
        /// <summary>
        /// Constructor to set exception message.
        /// </summary>
        /// <param name="message">Exception message.</param>
        public AccountNotFoundException(string message) : base(message) { }
        /// <summary>
        /// Constructor to set exception message and inner exception.
        /// </summary>
        /// <param name="message">Exception message.</param>
        /// <param name="inner">Inner exception.</param>
        public AccountNotFoundException(string message, Exception inner) : base(message, inner) { }
        /// <summary>
        /// Constructor for serialization support.
        /// </summary>
        /// <param name="info">System serialization info.</param>
        /// <param name="context">System streaming context.</param>
        protected AccountNotFoundException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}

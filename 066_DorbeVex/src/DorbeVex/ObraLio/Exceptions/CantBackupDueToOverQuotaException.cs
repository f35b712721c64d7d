using System;
using System.Runtime.Serialization;
using DorbeVex.Common;
using Resources = VALSAFEN.Client.Core.Properties.Resources;

namespace DorbeVex.ObraLio.Exceptions
{
    /// <summary>
    /// This exception indicates that backup/sync was not started locally due to account over quota
    /// </summary>
    [Serializable]
    public class CantBackupDueToOverQuotaException : Exception
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="CantBackupDueToOverQuotaException"/> class.
        /// </summary>
        public CantBackupDueToOverQuotaException()
			: base(Resources.Agent_CantBackupDueToAccountOverQuota)
		{
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="CantBackupDueToOverQuotaException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public CantBackupDueToOverQuotaException(string message)
			: base(message)
		{
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="CantBackupDueToOverQuotaException"/> class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="inner">The exception that is the cause of the current exception.</param>
        public CantBackupDueToOverQuotaException(string message, Exception inner)
			: base(message, inner)
		{
            
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="CantBackupDueToOverQuotaException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The System.Runtime.Serialization.SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">n The System.Runtime.Serialization.StreamingContext that contains contextual information about the source or destination.</param>
		protected CantBackupDueToOverQuotaException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}

/*
 * Signals that a backup cannot run because the account is over its quota, and offers the usual set
 * of exception constructors.
 */
namespace DorbeVex.ObraLio.Exceptions
{
    using DorbeVex.Common;
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class CantBackupDueToOverQuotaException : Exception
    {
        /// <summary>
        /// The parameterless form supplies the localized over-quota message from resources.
        /// </summary>
        public CantBackupDueToOverQuotaException() : base(Resources.Agent_CantBackupDueToAccountOverQuota)
        {
        }

        public CantBackupDueToOverQuotaException(string message) : base(message)
        {
        }

        public CantBackupDueToOverQuotaException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data, which the Serializable attribute calls for.
        /// </summary>
        protected CantBackupDueToOverQuotaException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}

/*
 * Serializable exception that tags a failure with one of the Causes values. Handlers can branch on
 * Cause instead of parsing the message text.
 */
using System;
using System.Runtime.Serialization;
using VALSAFEN.Client.Core.Exceptions;

namespace DorbeVex.Client.Library.Exceptions
{
    /// <summary>
    /// Load user device settings Exception
    /// </summary>
    [Serializable]
    public class UserDeviceSettingsLoadException : VALSAFENException
    {
        public enum Causes
        {
            UnexpectedError,
            InvalidServerResponse,
            NoDeviceSettings,
            InvalidCacheSettings,
            InvalidCachePathSettings,
            CannotApply
        }

        /// <summary>
        /// Leaves Cause at its default value, UnexpectedError, which is the first member of the
        /// enum.
        /// </summary>
        public UserDeviceSettingsLoadException()
        {
        }

        public UserDeviceSettingsLoadException(string message, Causes cause) : base(message)
        {
            Cause = cause;
        }

        public UserDeviceSettingsLoadException(string message, Causes cause, Exception inner) : base(message, inner)
        {
            Cause = cause;
        }

        protected UserDeviceSettingsLoadException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Read-only after construction; only the two constructors that take a cause assign it.
        /// </summary>
        public Causes Cause { get; }
    }
}

using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Client.Core.Exceptions
{
    /// <summary>
    /// Raised when the backup server does not protect (record) uploaded files; Result holds the
    /// server's raw answer, empty when there was none.
    /// </summary>
    [Serializable]
    public class ProtectionFailedException : VALSAFENException
    {
        public ProtectionFailedException()
        {
        }

        public ProtectionFailedException(string message, Exception inner) : base(message, inner)
        {
        }

        protected ProtectionFailedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public string Result { get; set; }
    }
}

using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Client.Core.Exceptions
{
    /// <summary>
    /// The new password contains a personal detail of the account (its message names which one).
    /// </summary>
    [Serializable]
    public class PasswordComplexValidationException : VALSAFENException
    {
        public PasswordComplexValidationException(string message) : base(message) { }
        protected PasswordComplexValidationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}

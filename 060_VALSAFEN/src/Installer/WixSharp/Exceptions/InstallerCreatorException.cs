/*
 * Declares a serializable exception type with the usual constructors: none, a message, a message
 * with an inner exception, and the protected constructor that restores state from serialization
 * data.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Installer.WixSharp.Exceptions
{
    
    [Serializable]
    public class InstallerCreatorException : Exception
    {
        public InstallerCreatorException() { }
        public InstallerCreatorException(string message) : base(message) { }
        public InstallerCreatorException(string message, Exception inner) : base(message, inner) { }
        protected InstallerCreatorException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }
}

/*
 * Defines a serializable exception type whose constructors each pass straight to Exception,
 * including the protected constructor that rebuilds the object from SerializationInfo.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Installer.WixSharp.Exceptions
{

    [Serializable]
    public class InstallerException : Exception
    {
        public InstallerException() { }
        public InstallerException(string message) : base(message) { }
        public InstallerException(string message, Exception inner) : base(message, inner) { }
        protected InstallerException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }
}

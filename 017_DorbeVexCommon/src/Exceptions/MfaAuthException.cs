/*
 * An ApplicationException subtype whose only constructor passes its message straight to the base
 * class.
 */
using System;
namespace DorbeVex.Common.Exceptions
{
    public class MfaAuthException : ApplicationException
    {
        public MfaAuthException(string message)
            : base(message)
        {
        }
    }
}

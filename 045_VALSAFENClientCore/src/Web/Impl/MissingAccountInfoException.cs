/*
 * Server-response error with no message or data of its own. The public constructor calls the base
 * parameterless constructor, and the protected one supports serialization.
 */
using System;
using System.Runtime.Serialization;
using VALSAFEN.Client.Core.Exceptions;

namespace VALSAFEN.Client.Core.Web.Impl
{
    [Serializable]
    public class MissingAccountInfoException : ServerBadResponseException
    {
        public MissingAccountInfoException()
        {
        }
        
        protected MissingAccountInfoException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}

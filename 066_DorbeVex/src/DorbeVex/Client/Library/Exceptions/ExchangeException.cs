/*
 * Exception that adds no members and passes its message and optional inner exception to the base
 * constructor.
 */
using System;
using VALSAFEN.Client.Core.Exceptions;

namespace DorbeVex.Client.Library.Exceptions
{
    public class ExchangeException : VALSAFENException
    {
        public ExchangeException(string message, Exception inner = null)
            : base(message, inner)
        {
        }
    }
}

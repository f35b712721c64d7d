/*
 * A TransferException subtype holding only a message, so callers can catch it apart from sibling
 * transfer exceptions.
 */
using VALSAFEN.Lib.Plugin.Core;

namespace DorbeVex.Client.Library.Exceptions
{
    public class TransferWarningException : TransferException
    {
        public TransferWarningException(string message) : base(message)
        {
        }
    }
}

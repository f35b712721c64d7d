/*
 * TransferException subtype that wraps an inner exception with a message.
 */
using System;

namespace DorbeVex.ObraLio.Exceptions
{
    public class UploadPathChangedException : TransferException
    {
        public UploadPathChangedException(string message, Exception inner) : base(message, inner)
        {}
    }
}

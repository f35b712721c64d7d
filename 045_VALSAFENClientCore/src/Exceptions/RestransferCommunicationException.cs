using System;

namespace VALSAFEN.Client.Core.Exceptions
{
    /// <summary>
    /// A chunk could not be sent to the upload server; the inner exception holds the web failure,
    /// and the same chunk is sent again.
    /// </summary>
    [Serializable]
    public class RestransferCommunicationException : RestransferException
    {
        public RestransferCommunicationException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}

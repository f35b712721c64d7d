using System;

namespace VALSAFEN.Client.Core.Exceptions
{
    /// <summary>
    /// The upload server took the request but warns that the chunk did not land where the client
    /// sent it; the client asks for the server's position and goes on from there.
    /// </summary>
    [Serializable]
    public class RestransferWarningException : RestransferException
    {
        public RestransferWarningException(string message) : base(message)
        {
        }
    }
}

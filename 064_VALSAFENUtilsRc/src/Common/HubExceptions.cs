using System;

namespace VALSAFEN.Utils.Rc.Common
{
    /// <summary>
    /// A hub connection or call failed.
    /// </summary>
    public class HubException : Exception
    {
        public HubException(string message) : base(message)
        {
        }

        public HubException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// A hub method call did not complete.
    /// </summary>
    public class HubMethodFailedException : HubException
    {
        public HubMethodFailedException(string message) : base(message)
        {
        }

        public HubMethodFailedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// The login page gave no auth cookies.
    /// </summary>
    public class HubLoginException : HubException
    {
        public HubLoginException(string message) : base(message)
        {
        }

        public HubLoginException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// The connection did not open or come back within the time allowed.
    /// </summary>
    public class HubConnectionTimeoutException : HubException
    {
        public HubConnectionTimeoutException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The server refused the hub method to this login.
    /// </summary>
    public class HubForbiddenException : HubException
    {
        public HubForbiddenException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}

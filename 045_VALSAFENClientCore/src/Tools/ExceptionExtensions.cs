using System;
using VALSAFEN.Client.Core.Properties;

namespace VALSAFEN.Client.Core.Tools
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// The text a backup error event shows: the exception's message, and the inner exception's
        /// after the details caption when there is one.
        /// </summary>
        public static string FriendlyMessage(this Exception exception)
        {
            var inner = exception.InnerException;
            return inner == null
                ? exception.Message
                : exception.Message + " " + Resources.ExceptionExtensions_FriendlyMessage_Details_ + " " + inner.Message;
        }
    }
}

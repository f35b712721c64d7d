using System;
using System.Reflection;

namespace VALSAFEN.Client.Core.Exceptions
{
    /// <summary>
    /// The text the sign-in screens (039 LoginViewModel, MfaAuthViewModel) show for a failed step:
    /// the failure is unwrapped from task and reflection wrappers, and its message is shown (the
    /// client's own exceptions carry the text meant for the user).
    /// </summary>
    public static class ExceptionParser
    {
        public static string GetAuthErrorMessage(Exception exception)
        {
            Guard.AgainstNull(exception, nameof(exception));

            while ((exception is AggregateException || exception is TargetInvocationException) && exception.InnerException != null)
            {
                exception = exception.InnerException;
            }

            return exception.Message;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace VALSAFEN.Client.Core.Helpers
{
    public static class ExceptionHelper
    {
        /// <summary>
        /// The messages of the exception and of all exceptions inside it, outermost first, one a
        /// line.
        /// </summary>
        public static string AllMessages(this Exception exception)
        {
            var messages = new List<string>();
            Collect(exception, messages);
            return string.Join(Environment.NewLine, messages.Distinct());
        }

        private static void Collect(Exception exception, List<string> messages)
        {
            if (exception == null) { return; }
            messages.Add(exception.Message);
            if (exception is AggregateException aggregate)
            {
                foreach (var inner in aggregate.InnerExceptions) { Collect(inner, messages); }
            }
            else
            {
                Collect(exception.InnerException, messages);
            }
        }
    }
}

using System;
using System.Collections.Generic;

namespace Jalderia.ObjectModel.Messaging
{
    /// <summary>
    /// Contains data to be passed to event handler when a message is received
    /// </summary>
    public class ReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// A messages that has been received
        /// </summary>
        public readonly IEnumerable<Message> Messages;
        /// <summary>
        /// Initializes a new instance of the ReceivedEventArgs class
        /// </summary>
        /// <param name="messages">A messages that has been received</param>
        internal ReceivedEventArgs(IEnumerable<Message> messages)
        {
            // The sequence is kept as passed and not copied. A deferred query runs again on every
            // enumeration.
            this.Messages = messages;
        }
    }
}

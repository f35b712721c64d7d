/*
 * A MailMessage that also carries a JalderiaEventId. The public constructor fills the subject,
 * body, recipients and event id.
 */
using System;
using System.Net.Mail;
using Jalderia.Common;

namespace Jalderia.ObjectModel.MailMessages
{
    [Serializable]
    public class EventMailMessage : MailMessage
    {
        #region construction

        public EventMailMessage(string subject, string body, string recipients, JalderiaEventId eventId)
        {
            Subject = subject;
            Body = body;
            // The whole recipients string goes to a single To.Add call, which accepts several
            // comma-separated addresses.
            To.Add(recipients);
            EventId = eventId;
        }

        internal EventMailMessage()
        {
        }

        #endregion

        #region public fields

        public JalderiaEventId EventId
        {
            get; internal set;
        }

        #endregion
    }
}

/*
 * A MailMessage tied to a Task. Its recipient string is split into separate entries before they
 * are added to To.
 */
using System;
using System.Net.Mail;

namespace Jalderia.ObjectModel.MailMessages
{
    [Serializable]
    public class TaskMailMessage : MailMessage
    {
        #region construction

        public TaskMailMessage(string subject, string body, string recipients, Task task)
        {
            Subject = subject;
            Body = body;
            ParsRecipients(recipients);
            this.Task = task;
        }

        internal TaskMailMessage()
        {
            
        }

        #endregion

        #region private members

        private void ParsRecipients(string complexRecipients)
        {
            // Both semicolons and spaces separate entries, and empty pieces are dropped. For
            // example, "one;two  three" adds "one", "two" and "three" one at a time. A null string
            // throws at this Split call.
            var recipients = complexRecipients.Split(new[] {';', ' '}, StringSplitOptions.RemoveEmptyEntries);
            foreach (var recipient in recipients)
            {
                To.Add(recipient);
            }
        }

        #endregion

        #region public fields

        public Task Task
        {
            get; internal set;
        }

        #endregion
    }
}

/*
 * Sends mail in one of three ways: from plain recipient, subject and body strings; from a
 * MailMessage; or with explicit client parameters and a JalderiaCredential. It also raises
 * MailSendChanged with notification arguments about sending.
 */
using System;
using System.Net.Mail;
using Jalderia.Common.Security;

namespace Jalderia.Common
{
    [RemotingShareInterface]
    public interface IJalderiaMailClient
    {
        void Send(String recipients, String subject, String body);

        void Send(MailMessage message);

        [AllowedRole(Permission.BackupRestore)]
        void Send(JalderiaMailClientParams mailClientParams, JalderiaCredential mailCredential,
                        string recipients, string subject, string body);

        [AllowedRole(Permission.ReadOnly)]
        event EventHandler<NotificationEventArgs<JalderiaMailArgs>> MailSendChanged;
    }
}

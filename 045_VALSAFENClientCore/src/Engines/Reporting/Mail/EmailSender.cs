/*
 * Mails a backup report to every address on an account through the email relay web service. Send
 * checks its inputs and the rebranding 'From' address, then builds one request from the report. It
 * reuses that request for each recipient, changing only the token and the To address.
 * SendBackupReport performs each service call and retries once with a refreshed session when the
 * server reports InvalidSession. Any failure is logged and reported as false.
 */
using System;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Contracts.Pelnotia.EmailRelay;
using VALSAFEN.Contracts.Shared;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;
using Operations;

namespace VALSAFEN.Client.Core.Engines.Reporting.Mail
{
    public class EmailSender : Logged
    {
        public bool Send(IBackupEmailReport email, Account account)
        {
            using (var op = this.Operation(0))
            {
                Guard.AgainstNull(email, "email");
                Guard.AgainstNull(account, "account");
                var toAddresses = account.Emails;
                Guard.AgainstNull(toAddresses, "toAddress");
                var fromAddress = Global.RebrandingHolder.EmailReportsFromAddress;
                try
                {
                    // Nothing is sent without a sender address; the failure is only logged and
                    // returned as false.
                    if (string.IsNullOrEmpty(fromAddress))
                    {
                        op.Error("Cannot send email. 'From' address is not specified.");
                        return false;
                    }

                    var request = email.GetSendBackupReportRequest();
                    request.From = fromAddress;
                    using (var ws = WS.Init<IEmailUtilities>())
                    {
                        foreach (var toAddress in toAddresses)
                        {
                            op.Info("Sending email to [{0}]", toAddress);
                            // The token is read again for each recipient because SendBackupReport
                            // may have refreshed the account's session during an earlier
                            // iteration.
                            request.AuthenticationToken = account.AuthToken;
                            request.To = toAddress;
                            var result = SendBackupReport(account, request, ws);
                            // A null reply, a missing Result, or any code other than OK ends the
                            // loop. Recipients already handled stay sent, and the rest are
                            // skipped.
                            if (result?.Result == null || result.Result.ResultCode != ResultCode.OK)
                            {
                                var message = "Unknown server error.";
                                if (result?.Result != null)
                                {
                                    message = "Server response: " + result.Result.Description();
                                }
                                op.Error("Failed to send email to [{0}]. {1}", toAddress, message); 
                                return false;
                            }
                            op.Info("Email sent");
                        }
                    }
                }
                catch (Exception e)
                {
                    op.Error(e, "While sending email");
                    return false;
                }

                // Reached only when every address succeeded, which includes an empty address list.
                return true;
            }
        }

        private SendBackupReportResult SendBackupReport(Account account, SendBackupReportRequest request, IWebService<IEmailUtilities> ws)
        {
            using (this.Operation(0))
            {
                var result = ws.Channel.SendBackupReport(request);
                // Only an InvalidSession code triggers a retry, and only one. The second result is
                // returned whatever it is, and a null reply passes through unchanged.
                if (result?.Result != null && result.Result.ResultCode == ResultCode.InvalidSession)
                {
                    account.RefreshInformation(true);
                    // The request takes the account's token after the refresh, so the retry uses
                    // whatever session RefreshInformation left on the account.
                    request.AuthenticationToken = account.AuthToken;
                    result = ws.Channel.SendBackupReport(request);
                }

                return result;
            }
        }
    }
}

/*
 * Sends a backup email report to each address on an account through the email relay web service,
 * and stops at the first recipient that fails. Send checks its inputs and the configured sender
 * address. It then builds one request from the report and reuses that request, and a single
 * service connection, for every recipient, changing only the recipient and the token each time.
 * RetrySendingEmailIfRequired makes each call and retries once after an authentication error. A
 * failed result or any exception in the try block makes Send log the problem and return false.
 */
using System;
using VALSAFEN.Contracts.Pelnotia.EmailRelay;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;
using VALSAFEN.Client.Core.AccountManagement.User;

namespace DorbeVex.ObraLio {
    /// <summary>
    /// Handle sending emails through email relay.
    /// </summary>
    public class EmailSender : Logged {
        /// <summary>
        /// Send email report to account emails using email relay.
        /// </summary>
        /// <param name="email">Email report.</param>
        /// <param name="account">Account.</param>
        /// <returns>True if successfully sent, false otherwise.</returns>
        public bool Send(IBackupEmailReport email, Client.Library.Core.User.Account account) {
            using (Operations.Operation operation = this.Operation()) {
                Guard.AgainstNull(email, nameof(email));
                Guard.AgainstNull(account, nameof(account));
                string[] accountEmails = account.Emails;
                Guard.AgainstNull(accountEmails, nameof(account.EmailsString));
                string emailReportsAddress
                    = Common.ApplicationSettings.EmailReportsFromAddress;

                try {
                    // An empty or null sender address fails before any relay call is made.
                    if (string.IsNullOrEmpty(emailReportsAddress)) {
                        operation.Error("Email address in settings is empty");
                        return false;
                    }

                    SendBackupReportRequest message = email.GetSendBackupReportRequest();
                    message.From = emailReportsAddress;

                    using (VALSAFEN.Contracts.Shared.IWebService<VALSAFEN.Contracts.Pelnotia.EmailRelay.IEmailUtilities> svc = VALSAFEN.Client.Core.Web.WS.Init<VALSAFEN.Contracts.Pelnotia.EmailRelay.IEmailUtilities>()) {
                        foreach (string item in accountEmails) {
                            operation.Info("Sending email for recipient {0}...", item);
                            // The token is read again for each recipient, so a token refreshed by
                            // an earlier retry is also used for later recipients.
                            message.AuthenticationToken = account.AuthToken;
                            message.To = item;

                            SendBackupReportResult result = this.RetrySendingEmailIfRequired(account, message, svc);

                            // A null result or missing Result counts as a failure. With three
                            // addresses where the second fails, the first has already been sent
                            // and the third is never tried.
                            if (result?.Result == null
                                || result.Result.ResultCode
                                != VALSAFEN.Contracts.Shared.ResultCode.Success) {
                                string description = "Null";

                                if (result?.Result != null) {
                                    description = "Result: " + result.Result.Description();
                                }

                                operation.Error(
                                    "Unable to send email report to {0}. {1}",
                                    item,
                                    description);

                                return false;
                            }
                            else {
                                operation.Info("Successfully called email relay send method");
                            }
                        }
                    }
                }
                catch (Exception ex) {
                    // Exceptions from building the request or from the relay calls become false
                    // instead of reaching the caller.
                    operation.Error(ex, "Error sending email report. Message: {0}");
                    return false;
                }

                return true;
            }
        }

        private SendBackupReportResult RetrySendingEmailIfRequired(
                Client.Library.Core.User.Account account,
                SendBackupReportRequest request,
                VALSAFEN.Contracts.Shared.IWebService<VALSAFEN.Contracts.Pelnotia.EmailRelay.IEmailUtilities> service) {
            using (Operations.Operation operation = this.Operation()) {
                SendBackupReportResult result
                    = service.Channel.SendBackupReport(request);

                // Only AuthenticationError triggers a retry, so each recipient gets at most two
                // relay calls. Any other code is returned unchanged.
                if (result?.Result != null
                    && result.Result.ResultCode
                    == VALSAFEN.Contracts.Shared.ResultCode.AuthenticationError) {
                    // The account is refreshed before its token is copied, so the retry sends the
                    // new token.
                    account.RefreshInformation(true);
                    request.AuthenticationToken = account.AuthToken;
                    result = service.Channel.SendBackupReport(request);
                }

                return result;
            }
        }
    }
}

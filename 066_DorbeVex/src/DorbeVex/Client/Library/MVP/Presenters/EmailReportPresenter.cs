using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB.Repositories;
using DorbeVex.Client.Library.MVP.Core;

namespace DorbeVex.Client.Library.MVP.Presenters
{
    /// <summary>
    /// Whether the account's backup reports are e-mailed and to which addresses (Account.SendEmailReport
    /// and Account.Email, kept in the account's configuration row). While reports are sent, the text
    /// must hold at least one address, and each entry that Account.Emails splits out must look like one.
    /// </summary>
    public class EmailReportPresenter : IEmailReportPresenter
    {
        private static readonly Regex EmailPattern = new Regex(@"^[^@\s;,]+@[^@\s;,]+\.[^@\s;,]+$");

        private readonly Account account;
        private IView view;
        private bool sendEmailReports;
        private string emailAddress;

        public EmailReportPresenter(Account account)
        {
            this.account = account;
            sendEmailReports = account.SendEmailReport;
            emailAddress = account.Email;
        }

        public bool IsValid
        {
            get
            {
                var addresses = (EmailAddress ?? string.Empty).Split(new[] { ';', ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                return !SendEmailReports || (addresses.Length > 0 && addresses.All(EmailPattern.IsMatch));
            }
        }

        public bool SendEmailReports
        {
            get { return sendEmailReports; }
            set { sendEmailReports = value; OnPropertyChanged(string.Empty); }
        }

        public string EmailAddress
        {
            get { return emailAddress; }
            set { emailAddress = value; OnPropertyChanged(string.Empty); }
        }

        public string Description
        {
            get { return null; }
        }

        public Color TextColor
        {
            get { return SystemColors.WindowText; }
        }

        public void OnEmailTextBoxEntered()
        {
        }

        public void OnEmailTextBoxLeave()
        {
        }

        public void Save()
        {
            account.SendEmailReport = SendEmailReports;
            account.Email = EmailAddress;
            new AccountRepository(VALSAFEN.Client.Core.DB.DB.Config()).Save(account);
        }

        public void SetView(IView view)
        {
            this.view = view;
        }

        public IView GetView()
        {
            return view;
        }

        public string this[string columnName]
        {
            get { return columnName == nameof(EmailAddress) && !IsValid ? "Invalid e-mail address" : null; }
        }

        public string Error
        {
            get { return null; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Dispose()
        {
        }
    }
}

/*
 * Carries search criteria for one account with defaults that match everything: the full date
 * range, sizes from 0 to long.MaxValue, empty name and extension, subfolders included, starting at
 * index 0. Username, Password and ServerName are read from the account on each access rather than
 * stored.
 */
using System;
using CalnoNo;
using DorbeVex.Common;

namespace DorbeVex.Library.Core
{
    public class SearchRequest
    {
        private readonly Account account;

        public SearchRequest(Account account)
        {
            Guard.AgainstNull(account, "account");

            this.account = account;

            BackupDateFrom = DateTime.MinValue;
            BackupDateTo = DateTime.MaxValue;

            FileSizeInKbFrom = 0;
            FileSizeInKbTo = long.MaxValue;
            FileName = "";
            FileExtensions = "";

            // int.MaxValue as the page size means a single page holds every result.
            PageSize = int.MaxValue;
            SearchInSubfolders = true;
            StartIndex = 0;
        }

        public string Username { get { return account.Login; } }

        public string Password { get { return account.Password; } }

        public string ServerName { get { return account.serverURL; } }

        public string SystemName {get; set; }

        public string Path { get; set; }

        public bool SearchInSubfolders { get; set; }

        public string FileName { get; set; }

        public string FileExtensions { get; set; }

        public long FileSizeInKbFrom { get; set; }

        public long FileSizeInKbTo { get; set; }

        public DateTime BackupDateFrom { get; set; }

        public DateTime BackupDateTo { get; set; }

        public int StartIndex { get; set; }

        public int PageSize { get; set; }
    }
}

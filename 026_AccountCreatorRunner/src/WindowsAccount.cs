/*
 * Immutable record of a Windows user's name, domain, SID and shell folder paths. The current-user
 * path leaves the SID null and the folders empty.
 */
using System.Collections.Generic;

namespace AccountCreatorRunner
{
    public class WindowsAccount
    {
        public WindowsAccount(string userName, string domain, string sid, params WindowsAccountFolderPath[] folders)
        {
            UserName = userName;
            Domain = domain;
            Sid = sid;
            Folders = folders;
        }

        public string UserName { get; }

        public string Domain { get; }

        public string Sid { get; }

        public IReadOnlyCollection<WindowsAccountFolderPath> Folders { get; }
    }
}

/*
 * Handles a right-click protect request. It first resolves one authenticated user, asking the
 * person to pick when several are logged in. It then checks that the selected folders and files
 * fit in that account's remaining space and adds them to the user's protect lists. A second method
 * returns the first user's protected files as one delimited string.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using VALSAFENTools;
using DorbeVex.Client.Library.UI;
using CalnoNo.TreeView.FSProviders;

namespace CalnoNo.TordeTro
{
    public class RightClick
    {
        public RightClick()
        {
        }

        /// <summary>
        /// Both fields are static and shared by all calls; _account is replaced each time Protect
        /// resolves a user.
        /// </summary>
        static FSCacheProcess _fsCacheProcess = new FSCacheProcess();
        static Account _account = null;

        public static bool Protect(StringCollection folderList, StringCollection filesList)
        {
            StringCollection aUsers = Account.GetUserNames();
            string user;
            if (aUsers.Count == 0)
            {
                string strQuestion =
                    "No user accounts have been authenticated. Please login to the main VALSAFEN application before using this feature.";
                ElriVia.Show(null,
                    strQuestion.Replace("VALSAFEN", AppSettings.ApplicationCaption),
                    "User Authentication", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                SysLog.Trace("RightClick Protect: No user accounts have been authenticated.");
                return false;
            }
            // With exactly one authenticated user no dialog is shown. With several, the person
            // must pick one, or the whole call returns false.
            if (aUsers.Count == 1)
            {
                user = aUsers[0];
                SysLog.Trace("RightClick Protect: User " + user + " authenticated.");
            }
            else
            {
                var authentication = new Authentication {Users = aUsers};
                if (authentication.ShowDialog() != DialogResult.OK)
                    return false;
                user = authentication.SelectedUser;
                SysLog.Trace("RightClick Protect: Selected user " + user + " authenticated.");
            }
            _account = new Account(user);

            long lngClickedSize = _fsCacheProcess.Calc(folderList, filesList);
            SysLog.Trace("RightClick Protect: clickedSize=" + lngClickedSize.ToString());
            long lngAccountSize = _account.AvialableSpace * 1024;
            SysLog.Trace("RightClick Protect: accountSize=" + lngAccountSize.ToString());

            long lngProtectedFilesSize = ProtectListsService.GetProtectFilesSize(user);
            long lngProtectedFoldersSize = ProtectListsService.GetProtectFoldersSize(user);
            long lngProtectedSize = lngProtectedFilesSize + lngProtectedFoldersSize;

            SysLog.Trace("RightClick Protect: protectedFilesSize=" + lngProtectedFilesSize.ToString() +
                         "; protectedFoldersSize=" + lngProtectedFoldersSize.ToString());
            // Rejects the request when the new selection exceeds what is left. Example: account
            // 100 after scaling, already protected 70, clicked 40: 40 > 30, so the dialog gets 100
            // and 110 and false is returned. Clicked 30 would pass, since equality is allowed.
            if (lngClickedSize > (lngAccountSize - lngProtectedSize))
            {
                MessageWithUpgrateLink frmOutOfSpace = new MessageWithUpgrateLink(_account);
                frmOutOfSpace.ShowExceeded(null, lngAccountSize, lngClickedSize + lngProtectedSize);

                SysLog.Trace("RightClick Protect: Too much data to protect.");
                return false;
            }

            // Lists are saved only after the space check passes; AddToProtectLists takes files
            // before folders.
            ProtectListsService.AddToProtectLists(user, filesList, folderList);
            System.Text.StringBuilder logMessage = new System.Text.StringBuilder();
            logMessage.Append("Folders: ");
            // Each entry is followed by ", ", so the log line keeps a trailing separator.
            foreach (string fldr in folderList)
            {
                logMessage.Append(fldr);
                logMessage.Append(", ");
            }
            logMessage.Append("Files: ");
            foreach (string fl in filesList)
            {
                logMessage.Append(fl);
                logMessage.Append(", ");
            }
            SysLog.Trace("RightClick Protect: " + logMessage);
            return true;
        }

        public static string GetProtectedFilesList()
        {
            StringCollection aUsers = Account.GetUserNames();
            if (aUsers.Count == 0)
            {
                return string.Empty;
            }
            // Unlike Protect, no choice is offered: the first authenticated user's files are
            // returned, joined with "|". With no user authenticated, the result is an empty
            // string.
            string user = aUsers[0];
            return ProtectListsService.GetProtectFilesInOneString(user, "|");
        }
    }
}

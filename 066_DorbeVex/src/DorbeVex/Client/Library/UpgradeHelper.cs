/*
 * Builds the upgrade page address by filling the {username}, {encryptpassword}, {backupsetsize}
 * and {srccode} placeholders of the UrlUpgrade template. Overloads without a size pass 0. An
 * Account already holds a web-ready encrypted password. For Credentials, the plain password is
 * first sent to the user web service for encryption.
 */
using System;
using VALSAFEN.Contracts.Shared;
using VALSAFEN.Contracts.Pelnotia.UMS.UserService;
using DorbeVex.Common;
using DorbeVex.Client.Library.Core;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Web;
using Credentials = DorbeVex.ObraLio.Contracts.Credentials;

namespace DorbeVex.Client.Library
{
    public static class UpgradeHelper
    {
        public static string BuildUpgradeUrl(Account account, UpgradePageSource source)
        {
            return BuildUpgradeUrl(account, 0L, source);
        }

        public static string BuildUpgradeUrl(Account account, long backupSetSize, UpgradePageSource source)
        {
            Guard.AgainstNull(account, "account");

            return CreateUrl(account.Login, account.PasswordEncForWeb, backupSetSize, source);
        }

        public static string BuildUpgradeUrl(Credentials credentials, UpgradePageSource source)
        {
            return BuildUpgradeUrl(credentials, 0L, source);
        }

        public static string BuildUpgradeUrl(Credentials credentials, long backupSetSize, UpgradePageSource source)
        {
            Guard.AgainstNull(credentials, "credentials");

            String encryptedPwd;

            // The service wrapper is disposed right after the single EncryptString call. Unlike
            // the Account overloads, this path needs the web service to be reachable.
            using (IWebService<IUserService> wsUser = WS.Init<IUserService>())
            {
                encryptedPwd = wsUser.Channel.EncryptString(credentials.Password);
            }

            return CreateUrl(credentials.Login, encryptedPwd, backupSetSize, source);
        }

        private static String CreateUrl(String login, String encryptedPwd, Int64 backupSetSize, UpgradePageSource source)
        {
            // Each placeholder is replaced wherever it occurs in the template. The source is
            // written by its enum member name, and a size of 0 becomes "0".
            return ApplicationSettings.UrlUpgrade
                .Replace("{username}", login)
                .Replace("{encryptpassword}", encryptedPwd)
                .Replace("{backupsetsize}", backupSetSize.ToString())
                .Replace("{srccode}", source.ToString());
        }
    }
}

/*
 * Holds a user's SID together with its personal folders as strings.
 */
namespace VALSAFEN.Client.Core.AccountManagement.User
{
    public class OsUserInfo
    {
        public string Sid { get; set; }

        public string[] PersonalFolders { get; set; }
    }
}

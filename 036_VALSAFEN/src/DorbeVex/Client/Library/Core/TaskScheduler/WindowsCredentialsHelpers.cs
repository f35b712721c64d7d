using DorbeVex.Client.Library.Core.Impersonation;

namespace DorbeVex.Client.Library.Core.TaskScheduler
{
    public static class WindowsCredentialsHelpers
    {
        /// <summary>
        /// True when the credentials name the local system account (in any spelling that
        /// WindowsUserContext recognises); false for none.
        /// </summary>
        public static bool IsLocalSystem(this WindowsCredentials credentials)
        {
            return credentials != null && WindowsUserContext.IsLocalSystem(credentials.DomainAndLogin);
        }
    }
}

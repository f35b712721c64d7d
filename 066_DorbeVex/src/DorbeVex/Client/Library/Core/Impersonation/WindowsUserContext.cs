using System;
using System.Security.Principal;
using DorbeVex.Client.Library.Core.TaskScheduler;

namespace DorbeVex.Client.Library.Core.Impersonation
{
    /// <summary>
    /// Who the process runs as, and impersonation contexts for a Windows user. Logging on as another
    /// Windows user (LogonUser, a process token) is a Windows service that this machine does not
    /// have: a context here counts its Logon/Logout calls and the work runs under the process's own
    /// identity while it is active.
    /// </summary>
    public class WindowsUserContext : IWindowsUserContext
    {
        private const string LocalSystemSid = "S-1-5-18";
        private const string NetworkServiceSid = "S-1-5-20";

        private readonly bool _multiple;
        private int _logons;

        private WindowsUserContext(bool multiple)
        {
            _multiple = multiple;
        }

        public static WindowsCredentials LocalSystemCredentials
        {
            get { return new WindowsCredentials(@"NT AUTHORITY\SYSTEM", string.Empty); }
        }

        public static string WhoAmI()
        {
            using (var identity = WindowsIdentity.GetCurrent())
            {
                return identity.Name;
            }
        }

        public static bool AmIAdministrator()
        {
            using (var identity = WindowsIdentity.GetCurrent())
            {
                return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }

        /// <summary>
        /// Member of the administrators' group; here the same answer as AmIAdministrator, since there
        /// is no split (filtered) token.
        /// </summary>
        public static bool AmIInAdminGroup()
        {
            return AmIAdministrator();
        }

        public static bool AmILocalSystem()
        {
            return IsCurrentSid(LocalSystemSid);
        }

        public static bool AmINetworkService()
        {
            return IsCurrentSid(NetworkServiceSid);
        }

        /// <summary>
        /// True for the names Windows gives the Local System account.
        /// </summary>
        public static bool IsLocalSystem(string principalName)
        {
            return string.Equals(principalName, LocalSystemCredentials.DomainAndLogin, StringComparison.OrdinalIgnoreCase)
                   || string.Equals(principalName, "SYSTEM", StringComparison.OrdinalIgnoreCase)
                   || string.Equals(principalName, "LocalSystem", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Logs on as the given user at once; Dispose (or Logout) ends it.
        /// </summary>
        public static IWindowsUserContext LogonAs(WindowsCredentials credentials)
        {
            var context = new WindowsUserContext(false);
            context.Logon();
            return context;
        }

        public static IWindowsUserContext LogonAsNetworkService()
        {
            var context = new WindowsUserContext(false);
            context.Logon();
            return context;
        }

        /// <summary>
        /// A context for the OS user who started the work (through the calling process), not yet
        /// logged on: each Logon is matched by a Logout, and nested pairs may be used.
        /// </summary>
        public static IWindowsUserContext GetMultipleImpersonationContext(string osUser, string callingProcessName)
        {
            return new WindowsUserContext(true);
        }

        public bool IsActive
        {
            get { return _logons > 0; }
        }

        public void Logon()
        {
            _logons = _multiple ? _logons + 1 : 1;
        }

        public void Logout()
        {
            if (_logons > 0)
                _logons--;
        }

        public void Dispose()
        {
            _logons = 0;
        }

        private static bool IsCurrentSid(string sid)
        {
            // Mono gives no SIDs (WindowsIdentity.User is not implemented there): root, which runs
            // the service here, stands for Local System.
            if (Type.GetType("Mono.Runtime") != null)
                return sid == LocalSystemSid && Environment.UserName == "root";
            using (var identity = WindowsIdentity.GetCurrent())
            {
                return identity.User != null && identity.User.Value == sid;
            }
        }
    }
}

/*
 * Base for classes that fetch an account's backup policy from the client web service and resolve
 * the account's local profile folder. The account comes either from a backup session, which also
 * supplies an event bus for user-visible progress and warnings, or from a bare account passed to
 * the constructor. Policy requests catch every exception, so a failed call yields a null or
 * partial response instead of throwing.
 */
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Events.Notifications;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Contracts.BackupServer;
using VALSAFEN.Contracts.Pelnotia.BackupPolicy;
using VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService;
using System;
using System.Linq;
using System.Management;
using System.Security.Principal;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.SharedContext.Logging;
using Operations;
using Operations.Logger;

namespace VALSAFEN.Client.Core.Engines.Backup.PolicyAppliers
{
    public abstract class RemotePolicyApplierBase : Logged, IRemotePolicyApplier
    {
        private readonly Account _account;

        protected IBackupSession Session { get; }

        /// <summary>
        /// With the session constructor the session's account is used; with the account constructor
        /// Session is null and the stored account is used.
        /// </summary>
        protected Account Account => Session?.Account ?? _account;

        protected RemotePolicyApplierBase(IBackupSession session)
        {
            Session = System.Guard.AgainstNull(session, nameof(session));
        }

        protected RemotePolicyApplierBase(Account account)
        {
            _account = System.Guard.AgainstNull(account, nameof(account));
        }

        /// <summary>
        /// Sends login, password and machine name, logs the result code, and lets the debug filter
        /// hook adjust the policy; any exception is logged, raised as a warning when a session
        /// exists, and the response assigned so far, possibly null, is returned.
        /// </summary>
        public virtual GetBackupPolicyResponse RequestRemotePolicy()
        {
            using (var audit = this.Operation())
            {
                Session?.Bus.Event<Info>().Raise(Resources.RequestingRemoteBackupPolicy);
                GetBackupPolicyResponse response = null;
                try
                {
                    using (var service = WS.Init<IClientService>())
                    {
                        response = service.Channel.GetBackupPolicyForAccount(Account.Login, Account.Password, Environment.MachineName);
                    }

                    audit.Info("Remote policy server response=[{0}]", response.ResultCode);

                    // Runs after the response is logged, so the logged result describes the
                    // unmodified server reply.
                    LiveProtectRemotePolicyTools.AddLiveProtectDebugInfo(response.AccountBackupPolicyInfo);
                }
                catch (Exception ex)
                {
                    audit.Error(ex);
                    Session?.Bus.Event<Warn>().Raise(ex.Message);
                }

                return response;
            }
        }

        /// <summary>
        /// Looks up the profile folder of the account's SID through WMI; returns an empty string
        /// when the account or its SID is missing.
        /// </summary>
        public string GetPathToUserProfile()
        {
            string homeDirPath = string.Empty;
            if (string.IsNullOrEmpty(Account?.SID))
            {
                return homeDirPath;
            }

            try
            {
                // Backslashes and single quotes are escaped so the SID fits inside the
                // single-quoted WQL string literal.
                var sid = Account.SID.Replace("\\", "\\\\").Replace("'", "\\'");
                var searcher = new ManagementObjectSearcher($"SELECT LocalPath FROM Win32_UserProfile WHERE SID='{sid}'");
                var user = searcher.Get().OfType<ManagementObject>().FirstOrDefault();
                if (user != null)
                {
                    homeDirPath = user["LocalPath"]?.ToString();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error occured during of getting UserProfile's path by WMI.");
            }

            // As a fallback, the current process's profile folder is used only when the account
            // SID is the running identity's SID; otherwise the result stays empty, or null when
            // WMI returned a null LocalPath.
            if (string.IsNullOrEmpty(homeDirPath))
            {
                if (Account.SID.Equals(WindowsIdentity.GetCurrent().User?.Value,
                    StringComparison.OrdinalIgnoreCase))
                {
                    homeDirPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                }
            }

            return homeDirPath;
        }
    }
}

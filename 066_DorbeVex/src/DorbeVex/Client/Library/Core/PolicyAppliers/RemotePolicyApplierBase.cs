/*
 * Serves as the base for policy appliers that fetch an account's backup policy from the client web
 * service and find the account's Windows profile folder. An instance is built around either a
 * backup session or a bare account. The Account property prefers the session's account whenever a
 * session exists. RequestRemotePolicy raises info and warning events on the session bus only when
 * a session is present, and it runs the returned policy through the LiveProtect debug overlay.
 * Failures are logged and produce null instead of an exception.
 */
using System;
using System.Linq;
using System.Management;
using System.Security.Principal;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Contracts.Pelnotia.BackupPolicy;
using VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService;
using VALSAFEN.Contracts.Shared;
using VALSAFEN.SharedContext.Logging;
using Operations;
using Operations.Logger;
using DorbeVex.Client.Library.Core.PolicyAppliers;
using DorbeVex.Client.Library.Core.User;
using DorbeVex.Client.Library.Events.Notifications;
using DorbeVex.Client.Library.UI.Tools;
using DorbeVex.Common;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Backup;
using Resources = VALSAFEN.Client.Core.Properties.Resources;

namespace DorbeVex.Client.Library.Core.PolicyAppliers
{
    /// <summary>
    /// Implements part of IRemotePolicyApplier logic
    /// </summary>
    public abstract class RemotePolicyApplierBase : Logged, IRemotePolicyApplier
    {
        /// <summary>
        /// Exactly one of these two fields is set, depending on which constructor ran; the other
        /// stays null.
        /// </summary>
        private readonly Account account;
        private readonly IBackupSession session;

        protected RemotePolicyApplierBase(IBackupSession session)
        {
            this.session = Guard.AgainstNull(session, nameof(session));
        }

        protected RemotePolicyApplierBase(Account account)
        {
            this.account = Guard.AgainstNull(account, nameof(account));
        }

        /// <summary>
        /// Allow access to session variable
        /// </summary>
        protected IBackupSession Session
        {
            get { return session; }
        }

        /// <summary>
        /// Allow access to account
        /// </summary>
        protected Account Account
        {
            get
            {
                // With a session, the account is read from it on every access and not cached.
                if (Session != null)
                {
                    return (Session.Account);
                }

                return account;
            }
        }

        public virtual GetBackupPolicyResponse RequestRemotePolicy()
        {
            using (var op = Log.Operation())
            {
                if (Session != null)
                {
                    Session.Bus.Event<Info>().Raise(Resources.RequestingRemoteBackupPolicy);
                }

                // Stays null if the service call throws, so callers must handle a null response.
                GetBackupPolicyResponse ret = null;

                try
                {
                    using (var client = WS.Init<IClientService>())
                    {
                        ret
                            = client.Channel.GetBackupPolicyForAccount(Account.Login, Account.Password,
                                                                       Environment.MachineName);
                    }

                    op.Info("OnlineBackup returned: {0}", ret.ResultCode);

                    // This runs inside the try. If the debug overlay throws, the error is logged
                    // and the already-received response is still returned.
                    LiveProtectRemotePolicyTools.AddLiveProtectDebugInfo(ret.AccountBackupPolicyInfo);
                }
                catch (Exception ex)
                {
                    op.Error(ex);
                    if (Session != null)
                    {
                        Session.Bus.Event<Warn>().Raise(ex.Message);
                    }
                }

                return ret;
            }
        }

        /// <summary>
        /// Returns an empty string when the account has no SID. It can also return null when WMI
        /// gives a null LocalPath and the SID does not belong to the current process user.
        /// </summary>
        public string GetPathToUserProfile()
        {
            var ret = string.Empty;
            if (string.IsNullOrEmpty(Account?.SID))
            {
                return ret;
            }

            try
            {
                // Backslashes are escaped before quotes so that the escape added before a quote is
                // not doubled; for example, a'b becomes a\'b inside the WQL single-quoted literal.
                var escapedSid = Account.SID.Replace("\\", "\\\\").Replace("'", "\\'");
                var query = new SelectQuery("select LocalPath from win32_userprofile where SID='" + escapedSid + "'");
                var searcher = new ManagementObjectSearcher(query);
                // Only the first matching profile is used.
                var profileObject = searcher.Get().OfType<ManagementObject>().FirstOrDefault();
                if (profileObject != null)
                {
                    ret = profileObject["LocalPath"]?.ToString();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error when trying to resolve user profile path");
            }

            // based on user SID just return current user profile path
            if (string.IsNullOrEmpty(ret))
            {
                // The fallback applies only when the SID belongs to the identity this process runs
                // as.
                if (string.Equals(Account.SID, WindowsIdentity.GetCurrent().User?.Value,
                                  StringComparison.OrdinalIgnoreCase))
                {
                    ret = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                }
            }

            return ret;
        }
    }
}

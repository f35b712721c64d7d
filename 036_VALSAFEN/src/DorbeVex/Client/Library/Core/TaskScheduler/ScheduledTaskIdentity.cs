using System;
using System.Security.Principal;
using VALSAFEN.SDK.Contracts.DataContracts;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup.Scheduling;
using VALSAFEN.SDK.Contracts.Faults;
using DorbeVex.Client.Library.Core.Impersonation;

namespace DorbeVex.Client.Library.Core.TaskScheduler
{
    /// <summary>
    /// Describes which Windows account a scheduled job runs as: either a principal name with no
    /// password, or full credentials. Local System is always carried as a principal name, even when
    /// credentials were supplied.
    /// </summary>
    public sealed class ScheduledTaskIdentity
    {
        /// <summary>
        /// The default identity is the account this process is running under, stored by principal
        /// name with no credentials.
        /// </summary>
        private ScheduledTaskIdentity()
        {
            IdentityType = ScheledTaskIdentityType.PrincipalName;
            PrincipalName = GetCurrentPrincipalName();
            Credentials = null;
        }

        /// <summary>
        /// Returns the current user, as long as they are an admin or local system.  Otherwise, we'll return Local System.
        /// </summary>
        /// <returns>The <see cref="ScheduledTaskIdentity"/> to use for scheduled tasks.</returns>
        public static ScheduledTaskIdentity CurrentIfAdminOrLocalSystem()
        {
            // If current user is not an administrator or local system, we cannot schedule tasks with high privileges because the client will be unable to change the schedule.
            // So return local system
            return WindowsUserContext.AmIInAdminGroup() ? new ScheduledTaskIdentity() : FromCredentials(WindowsUserContext.LocalSystemCredentials);
        }
        
        /// <summary>
        /// Returns the name of the current user.
        /// </summary>
        /// <returns>The <see cref="ScheduledTaskIdentity"/> to use for scheduled tasks.</returns>
        /// <remarks>
        /// This can return a non-admin or non-local-system user.
        /// If the current user doesn't have permissions to modify the task, another user with admin or local system permissions will have to do so.
        /// In this scenario, the task would use the principal name of the original name.
        /// This way, user-only tasks can be changed on a scheduled task via CollectorService.
        /// </remarks>
        public static ScheduledTaskIdentity Current()
        {
            return new ScheduledTaskIdentity();
        }
        
        /// <summary>
        /// Creates a <see cref="ScheduledTaskIdentity"/> from the specified <see cref="WindowsCredentials"/>.
        /// </summary>
        /// <param name="credentials">The <see cref="WindowsCredentials"/> to use for scheduled tasks.</param>
        /// <returns>The <see cref="ScheduledTaskIdentity"/> to use for scheduled tasks.</returns>
        public static ScheduledTaskIdentity FromCredentials(WindowsCredentials credentials)
        {
            // A null argument does not throw. It falls back to the current user if that user is an
            // admin, and to Local System otherwise.
            if (credentials == null)
                return CurrentIfAdminOrLocalSystem();

            // Local System has no usable password, so it is kept as a principal name while the
            // credentials are still retained. Any other account needs its credentials stored for
            // the task to log on.
            return WindowsCredentialsHelpers.IsLocalSystem(credentials) || IsThisTheLocalSystem(credentials.DomainAndLogin)
                ? new ScheduledTaskIdentity
                {
                    IdentityType = ScheledTaskIdentityType.PrincipalName,
                    Credentials = credentials,
                    PrincipalName = credentials.DomainAndLogin
                }
                : new ScheduledTaskIdentity
                {
                    IdentityType = ScheledTaskIdentityType.Credentials,
                    Credentials = credentials,
                    PrincipalName = null
                };
        }

        /// <summary>
        /// Creates a <see cref="ScheduledTaskIdentity"/> from the specified <see cref="WindowsIdentity"/>.
        /// </summary>
        /// <param name="identity">The <see cref="WindowsIdentity"/> to use for scheduled tasks.</param>
        /// <returns>The <see cref="ScheduledTaskIdentity"/> to use for scheduled tasks.</returns>
        public static ScheduledTaskIdentity FromIdentity(WindowsIdentity identity)
        {
            return new ScheduledTaskIdentity
            {
                IdentityType = ScheledTaskIdentityType.PrincipalName,
                PrincipalName = identity.Name
            };
        }

        /// <summary>
        /// Creates a <see cref="ScheduledTaskIdentity"/> from the specified Windows principal name.
        /// </summary>
        /// <param name="name">The <see cref="WindowsIdentity"/> to use for scheduled tasks.</param>
        /// <returns>The <see cref="ScheduledTaskIdentity"/> to use for scheduled tasks.</returns>
        public static ScheduledTaskIdentity FromPrincipalName(string name)
        {
            return new ScheduledTaskIdentity
            {
                IdentityType = ScheledTaskIdentityType.PrincipalName,
                PrincipalName = name
            };
        }

        /// <summary>
        /// Checks both fields because, depending on which factory built the identity, Local System
        /// may show up only in Credentials or only in PrincipalName.
        /// </summary>
        public bool IsLocalSystem => WindowsCredentialsHelpers.IsLocalSystem(Credentials) || IsThisTheLocalSystem(PrincipalName);

        public ScheledTaskIdentityType IdentityType { get; private set; }

        /// <summary>
        /// Accepts either the spelling that WindowsUserContext recognises or the short
        /// ".\LocalSystem" form, compared without regard to case.
        /// </summary>
        static bool IsThisTheLocalSystem(string principalName)
        {
            return WindowsUserContext.IsLocalSystem(principalName) ||
                   string.Equals(principalName, LocalSystemCredentialsAlt.DomainAndLogin, StringComparison.OrdinalIgnoreCase);
        }

        // Long version does not work with task scheduler, so we use this other version
        public static WindowsCredentials LocalSystemCredentialsAlt => new WindowsCredentials(@".\LocalSystem", string.Empty);

        public WindowsCredentials Credentials { get; private set; }
        
        public string PrincipalName { get; private set; }

        /// <summary>
        /// The identity handle is disposed once its name has been read.
        /// </summary>
        static string GetCurrentPrincipalName()
        {
            using (var windowsIdentity = WindowsIdentity.GetCurrent())
                    return windowsIdentity.Name;
        }

        public static explicit operator ScheduledTaskIdentity(BackupScheduleLogonInfoContract contract)
        {
            // Exactly one of BackupAs and PrincipalName must be set. Having both set or neither
            // set is rejected as invalid contract data.
            if (contract.BackupAs == null && contract.PrincipalName.IsNullOrEmpty())
                throw FaultTools.InvalidContractData($"{contract.GetType()}.{nameof(BackupScheduleLogonInfoContract.BackupAs)} is Null and " +
                                                     $"{contract.GetType()}.{nameof(BackupScheduleLogonInfoContract.PrincipalName)} is Null.");
            
            if (contract.BackupAs != null && !contract.PrincipalName.IsNullOrEmpty())
                throw FaultTools.InvalidContractData($"{contract.GetType()}.{nameof(BackupScheduleLogonInfoContract.BackupAs)} is Not Null and " +
                                                     $"{contract.GetType()}.{nameof(BackupScheduleLogonInfoContract.PrincipalName)} is Not Null.");

            // The credentials path goes through FromCredentials, so Local System credentials
            // arriving here still come out as a principal-name identity.
            if (contract.BackupAs != null)
                return FromCredentials(new WindowsCredentials(contract.BackupAs.DomainAndLogin, contract.BackupAs.Password));

            return FromPrincipalName(contract.PrincipalName);
        }
        
        public static explicit operator BackupScheduleLogonInfoContract(ScheduledTaskIdentity scheduledTaskIdentity)
        {
            // Only one side is filled in, chosen by IdentityType. A Local System identity built
            // from credentials therefore goes out as PrincipalName only, and its stored
            // credentials are dropped.
            return new BackupScheduleLogonInfoContract
            {
                BackupAs = scheduledTaskIdentity.IdentityType != ScheledTaskIdentityType.PrincipalName
                    ? new WindowsCredentialsContract
                    {
                        DomainAndLogin = scheduledTaskIdentity.Credentials.DomainAndLogin,
                        Password = scheduledTaskIdentity.Credentials.Password
                    }
                    : null,
                PrincipalName = scheduledTaskIdentity.IdentityType == ScheledTaskIdentityType.PrincipalName ? scheduledTaskIdentity.PrincipalName : null
            };
        }
    }
}

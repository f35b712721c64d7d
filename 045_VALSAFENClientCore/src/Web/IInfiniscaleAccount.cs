using System;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Contracts.Pelnotia.UserAccount;
using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Client.Core.Web
{
    /// <summary>
    /// The account as the account service describes it (read off InfiniscaleAccount; Pelnotia is
    /// its older name).
    /// </summary>
    public interface IInfiniscaleAccount
    {
        IInfiniscaleServer InfiniscaleServer { get; }
        string AuthToken { get; }
        bool IsTrial { get; set; }
        DateTime PlanStartDate { get; set; }
        DateTime PlanEndDate { get; set; }
        long AccountSize { get; }
        long AccountLimit { get; }
        long UsedSpace { get; set; }
        double? AccountOverQuotaRatio { get; }
        bool AllowUploadOverAccountSize { get; set; }
        bool IsBackupBlockedDueToAccountOverQuota { get; set; }
        int EntityId { get; set; }
        SecurityType SecurityType { get; set; }
        bool EndGuardEnabled { get; set; }
        bool DeleteBackupDataEnabled { get; set; }
        int ClientThreadsCount { get; set; }
        string Login { get; }
        string BackupServerName { get; set; }
        string UploadServerName { get; set; }
        UserAccountStatus AccountStatus { get; set; }
        string EncryptedPassword { get; set; }
        string Password { get; }
        VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa.MfaAuthStateEnum MfaState { get; set; }
        Credentials Credentials { get; }
        void RenewAuthToken();
    }
}

using System;
using System.Threading;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Web.SignUp;
using VALSAFEN.Contracts.CentralManagement.DataContracts;
using VALSAFEN.Contracts.Pelnotia.DataContracts.BareMetal.Business;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Ransomware.Business;
using VALSAFEN.Contracts.Pelnotia.DataContracts.UserAccount;
using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Client.Core.Web
{
    /// <summary>
    /// The account service (read off Impl/InfiniscaleServer; Pelnotia is its older name).
    /// </summary>
    public interface IInfiniscaleServer : IRemoteServer
    {
        void VerifyPassPhraseHash(string hash, CancellationToken cToken);
        void ChangeSecureType(SecurityType newSecurityType, string passPhraseHash, CancellationToken cToken);
        void ChangeSecureType(SecurityType newSecurityType, string passPhraseHash, string sealedEscrow, CancellationToken cToken);
        void ChangeEasybackupState(bool newState, CancellationToken cToken);
        void ChangePassword(string newPassword, CancellationToken cToken);
        string GetAuthToken(CancellationToken cToken);
        string GetAuthToken(Credentials credentials, CancellationToken cToken);
        void SignUp(Credentials credentials, Trial trial, CancellationToken cToken);
        void SignUp(Credentials credentials, Commercial commercial, CancellationToken cToken);
        IInfiniscaleAccount GetAccountInfo(Credentials credentials, IAppInfo appInfo, string mfaPin, CancellationToken cToken);
        RequestPinInfo RequestPin(string token, CancellationToken cToken);
        Tuple<bool, int> GetMonitoringSettings(string token, string computer, CancellationToken cToken);
        void LogMonitoringEvent(string token, Event monitoringEvent, CancellationToken cToken);
        void SendAppInfo(IAppInfo info, IInfiniscaleAccount accountInfo, CancellationToken cToken);
        BareMetalSettings GetBareMetalSettings(Func<string> getToken, Action refreshToken, CancellationToken cToken = default(CancellationToken));
        RansomwareSettings GetRansomwareSettings(Func<string> getToken, Action refreshToken, CancellationToken cToken = default(CancellationToken));
        void SetBareMetalSettings(BareMetalSettings settings, Func<string> getToken, Action refreshToken, CancellationToken cToken = default(CancellationToken));
        void RemoveMonitorEvents(RemoveMonitorEventFilter filter, Func<string> getToken, Action refreshToken, CancellationToken cToken = default(CancellationToken));
        string ResolveUrl(PageUrlType pageUrlType, Func<string> getToken, Action refreshToken, CancellationToken cToken = default(CancellationToken));
        VALSAFEN.Client.Core.Engines.Migration.MigrationKey GetMigrationKey(Func<string> getToken, Action refreshToken, CancellationToken cToken = default(CancellationToken));
    }
}

/*
 * Supplies the server call that the base class's Refresh depends on. It asks the client web
 * service for this machine's device settings. The request identifies the caller by the account's
 * auth token and login, the configured installation id and the computer name.
 */
using Alphaleonis.Win32.Filesystem;
using Common;

using VALSAFEN.Client.Core;
using VALSAFEN.Contracts.Pelnotia.Device;
using VALSAFEN.Contracts.Pelnotia.Errors;
using VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService;
using DorbeVex.Client.Library.Core.User;
using DorbeVex.Common;
using VALSAFEN.Client.Core.AccountManagement.User;
using CacheLevel = VALSAFEN.Client.Core.AccountManagement.CacheLevel;

namespace DorbeVex.Client.Library.Core
{
    public class UserDeviceSettingsProvider : UserDeviceSettingsProviderBase
    {
        public UserDeviceSettingsProvider(Account account)
            : base(account)
        {
        }

        public override GetDeviceSettingsResult GetDeviceSettings()
        {
            // The service wrapper is disposed when the using block ends. The result is returned
            // unchecked, because Refresh does all validation of it.
            using (var deviceSettingsService = VALSAFEN.Client.Core.Web.WS.Init<IClientService>())
            {
                return deviceSettingsService.Channel.GetDeviceSettings(new GetDeviceSettingsRequest
                {
                    AuthenticationToken = Account.AuthToken,
                    InstallationId = Config.Instance.InstallationId,
                    SystemName = Computer.GetComputerName(),
                    UserName = Account.Login
                });
            }
        }
    }
}

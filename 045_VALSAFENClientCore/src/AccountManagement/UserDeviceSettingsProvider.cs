/*
 * Fetches this device's settings for an account from the client web service. It supplies the raw
 * result that the base class's Refresh then checks and applies.
 */
using Alphaleonis.Win32.Filesystem;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Contracts.Pelnotia.Device;
using VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService;
using GetDeviceSettingsRequest = VALSAFEN.Contracts.Pelnotia.Device.GetDeviceSettingsRequest;

namespace VALSAFEN.Client.Core.AccountManagement
{
    public class UserDeviceSettingsProvider : UserDeviceSettingsProviderBase
    {
        public UserDeviceSettingsProvider(Account account) : base(account)
        {
        }

        public override GetDeviceSettingsResult GetDeviceSettings()
        {
            using (var c = WS.Init<IClientService>())
            {
                // Identifies the device by installation id and computer name, and the user by
                // login and auth token. The channel is disposed when the call returns.
                return c.Channel.GetDeviceSettings(new GetDeviceSettingsRequest
                {
                    AuthenticationToken = Account.AuthToken,
                    InstallationId = Config.Instance.InstallationId,
                    SystemName = Engines.Computer.GetComputerName(),
                    UserName = Account.Login
                });
            }
        }
    }
}

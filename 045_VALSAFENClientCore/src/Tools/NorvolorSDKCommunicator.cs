using System;
using DorbeVex.Client.Library.Tools;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.SDK;
using VALSAFEN.SDK.Contracts.DataContracts;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;

namespace VALSAFEN.Client.Core.Tools
{
    /// <summary>
    /// Runs calls against the backup service through the SDK client: it connects on first use,
    /// signs in as the account the getter gives (its password, or its server token when there is
    /// none) and keeps that identity for later calls until the connection is lost. Dispose signs
    /// out and closes the client.
    /// </summary>
    public sealed class NorvolorSDKCommunicator : INorvolorSdkCommunicator
    {
        private readonly Func<Account> _accountGetter;
        private readonly object _sync = new object();
        private NorvolorClient _client;
        private IdentityContract _identity;

        public NorvolorSDKCommunicator()
            : this(() => Global.Account)
        {
        }

        public NorvolorSDKCommunicator(Func<Account> accountGetter)
        {
            _accountGetter = accountGetter ?? throw new ArgumentNullException(nameof(accountGetter));
        }

        public void ExecuteWithGetNorvolorClient(Action<INorvolorClient, IdentityContract> action)
        {
            ExecuteWithGetNorvolorClient<object>((client, identity) =>
            {
                action(client, identity);
                return null;
            });
        }

        public T ExecuteWithGetNorvolorClient<T>(Func<INorvolorClient, IdentityContract, T> action)
        {
            lock (_sync)
            {
                if (_client == null)
                {
                    _client = new NorvolorClient(DorbeVex.ObraLio.Contracts.Urls.SDKUrl, reconnectInCaseConnectionLost: false);
                }

                if (!_client.IsConnected)
                {
                    _client.Connect();
                    _identity = null;
                }

                if (_identity == null)
                {
                    var account = _accountGetter();
                    _identity = _client.SignIn(new SignInRequest
                    {
                        Credentials = account.Credentials.CreateWithOnlyPasswordOrAuthToken()
                    }).Identity;
                }

                return action(_client, _identity);
            }
        }

        public void Dispose()
        {
            lock (_sync)
            {
                if (_client == null)
                {
                    return;
                }

                try
                {
                    if (_identity != null && _client.IsConnected)
                    {
                        _client.SignOut(new SignOutRequest { Identity = _identity });
                    }
                }
                finally
                {
                    _identity = null;
                    _client.Dispose();
                    _client = null;
                }
            }
        }
    }
}

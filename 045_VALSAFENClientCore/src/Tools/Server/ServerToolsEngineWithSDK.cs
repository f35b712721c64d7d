/*
 * Answers the server tools engine's Exchange and SQL Server presence queries through an SDK
 * communicator. The communicator gets a delegate that reads Global.Account. Each query builds a
 * request, gets an identity from the communicator and returns the Result of the client call.
 * Disposing the engine disposes the communicator.
 */
using System;
using VALSAFEN.SDK;
using VALSAFEN.SDK.Contracts.DataContracts;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;

namespace VALSAFEN.Client.Core.Tools.Server
{
    public sealed class ServerToolsEngineWithSDK : ServerToolsEngine, IDisposable
    {
        private readonly NorvolorSDKCommunicator _sdk;

        public ServerToolsEngineWithSDK()
        {
            _sdk = new NorvolorSDKCommunicator(() => Global.Account);
        }

        /// <summary>
        /// The lambda gets both the client and the identity from ExecuteWithGetNorvolorClient and
        /// does not build either itself.
        /// </summary>
        public override bool GetIsMSExchangePresent() =>
            _sdk.ExecuteWithGetNorvolorClient(
                (client, identity) => client.IsMSExchangePresent(
                    new IsMSExchangePresentRequest
                    {
                        Identity = identity
                    }).Result);

        public override bool GetIsMSSqlPresent() =>
            _sdk.ExecuteWithGetNorvolorClient(
                (client, identity) => client.IsMSSqlPresent(
                    new IsMSSqlPresentRequest
                    {
                        Identity = identity
                    }).Result);

        /// <inheritdoc />
        public void Dispose()
        {
            _sdk?.Dispose();
        }
    }
}

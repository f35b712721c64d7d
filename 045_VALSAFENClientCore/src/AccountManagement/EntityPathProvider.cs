/*
 * Asks the client web service for the account's entity path, sending the auth token, login,
 * installation id and computer name. Whenever the call fails, throws or returns no ids, it falls
 * back to a one-element array holding only the account's own EntityId.
 */
using System;
using Operations;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Contracts.Pelnotia;
using VALSAFEN.Contracts.Pelnotia.Entity;
using Operations.Logger;
using VALSAFEN.SharedContext.Logging;
using System.Collections.Generic;

namespace VALSAFEN.Client.Core.AccountManagement
{
    public class EntityPathProvider : Logged
    {
        private readonly Account _account;

        public EntityPathProvider(Account account)
        {
            _account = Guard.AgainstNull(account, nameof(account));
        }

        public IReadOnlyCollection<int> GetEntityPath()
        {
            using (var operation = this.Operation())
            {
                // Built before the call so every failure branch returns the same fallback; for
                // example, EntityId 42 yields [42].
                var myselfPath = new []{ _account.EntityId };
                try
                {
                    using (var ws = WS.Init<global::VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService.IClientService>())
                    {
                        var response = ws.Channel.GetEntityPath(new GetEntityPathRequest
                        {
                            AuthenticationToken = _account.AuthToken,
                            InstallationId = Config.Instance.InstallationId,
                            SystemName = Computer.GetComputerName(),
                            UserName = _account.Login
                        });

                        // A null response, a null Result or an unsuccessful Result all count as
                        // unavailable; the description is logged, not thrown.
                        if (response?.Result == null || !response.Result.IsSuccess())
                        {
                            operation.Warn("Entity path is not available. Server response: " + response?.Result?.Description());
                            return myselfPath;
                        }
                        var entityUids = response.EntityIds;
                        // A null or empty EntityIds array is treated like a failure rather than
                        // returned as an empty path.
                        return (entityUids == null || entityUids.Length == 0)
                            ? myselfPath
                            : entityUids;
                    }
                }
                catch (System.Exception e)
                {
                    // Any exception, including one from WS.Init or from disposing the channel, is
                    // logged as a warning and swallowed.
                    operation.Warn(e);
                    return myselfPath;
                }
            }
        }
    }
}

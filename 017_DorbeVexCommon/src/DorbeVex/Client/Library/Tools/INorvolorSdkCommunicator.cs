/*
 * Declares a disposable contract for running caller code against an INorvolorClient and
 * IdentityContract, either ignoring or returning a result.
 */
using System;

using VALSAFEN.SDK;
using VALSAFEN.SDK.Contracts.DataContracts;

namespace DorbeVex.Client.Library.Tools
{
    public interface INorvolorSdkCommunicator : IDisposable
    {
        void ExecuteWithGetNorvolorClient(Action<INorvolorClient, IdentityContract> action);
        T ExecuteWithGetNorvolorClient<T>(Func<INorvolorClient, IdentityContract, T> action);
    }
}

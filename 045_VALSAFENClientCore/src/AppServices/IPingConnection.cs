/*
 * Disposable connection that also raises events while connecting and when it is not established.
 */
using System;
using VALSAFEN.Client.Core.Internet;

namespace VALSAFEN.Client.Core.AppServices
{
    public interface IPingConnection : IConnection, IDisposable
    {
        event EventHandler<ConnectionIsNotEstablishedArgs> IsNotEstablished;

        event EventHandler<ConnectingArgs> Connecting;
    }
}

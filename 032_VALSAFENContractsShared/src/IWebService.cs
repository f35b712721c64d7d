/*
 * Contract for a disposable service wrapper exposing a typed channel, its endpoint address, five
 * read-only timeouts, and Abort.
 */
using System;

namespace VALSAFEN.Contracts.Shared
{
    public interface IWebService<T> : IDisposable
    {
        T Channel { get; }
        TimeSpan OpenTimeout { get; }
        TimeSpan CloseTimeout { get; }
        TimeSpan ReceiveTimeout { get; }
        TimeSpan SendTimeout { get; }
        TimeSpan OperationTimeout { get; }
        Uri Address { get; }
        void Abort();
    }
}

/*
 * Disposable factory for WebExecutor instances. Its overloads set an attempts limit, a failure
 * time limit, or both. It exposes user-requested and fault-triggered cancellation alongside a
 * linked token, and Cancel and ThrowIfCancellationRequested act on that shared cancellation state.
 */
using System;
using System.Threading;

namespace VALSAFEN.Client.Core.Helpers
{
    public interface IWebExecutorFactory : IDisposable
    {
        int AttemptsLimit { get; }
        TimeSpan FailesTimeLimit { get; }
        CancellationTokenSource FaultedCts { get; }
        CancellationToken LinkedCancel { get; }
        CancellationToken UserCancel { get; }

        WebExecutor CreateExecutor();
        WebExecutor CreateExecutor(int attemptsLimit);
        WebExecutor CreateExecutor(int attemptsLimit, TimeSpan failesTimeLimit);
        WebExecutor CreateExecutor(TimeSpan failesTimeLimit);
        void Cancel();
        bool IsCancellationRequested { get; }
        void ThrowIfCancellationRequested();
        bool IsUserCancellationRequested { get; }
        bool IsFaultedCancellationRequested { get; }
    }
}

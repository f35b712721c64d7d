using System;
using System.Threading.Tasks;

namespace VALSAFEN.Client.Core.Threading
{
    /// <summary>
    /// Runs work on tasks and tracks them, so callers can wait for all of it.
    /// </summary>
    public interface ITaskExecutor
    {
        /// <summary>
        /// The async overloads take factories, so the executor decides when the work starts.
        /// </summary>
        Task<TResult> Run<TResult>(Func<Task<TResult>> func, TaskCreationOptions tco = TaskCreationOptions.None);
        Task Run(Func<Task> func, TaskCreationOptions tco = TaskCreationOptions.None);
        Task Run(Action action, TaskCreationOptions tco = TaskCreationOptions.None);
        /// <summary>
        /// Blocks until every task started through this executor has finished.
        /// </summary>
        void WaitAll();
        int CurrentlyRunningTaskCount { get; }
    }
}

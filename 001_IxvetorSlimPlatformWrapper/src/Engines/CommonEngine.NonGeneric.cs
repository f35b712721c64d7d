/*
 * Wraps a native engine, reached through JalleroWrapper, behind a handle that is created lazily on
 * first use. ExecuteAsync runs on a worker task: it hooks native callbacks that raise the .NET
 * events, starts the native run, blocks until it ends and returns the status reported on
 * completion. Stop and the cancellation token both cancel through the same handle, and Dispose
 * closes it and unloads the library.
 */
using Ixvetor.SlimPlatform.Wrapper.Shared;
using Ixvetor.SlimPlatform.Wrapper.Shared.Callbacks;
using Ixvetor.SlimPlatform.Wrapper.Shared.Engines;
using Ixvetor.SlimPlatform.Wrapper.Shared.Events;
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Ixvetor.SlimPlatform.Wrapper.Engines
{
    public abstract class CommonEngine: ICommonEngine, IDisposable
    {

        public event EventHandler<CommonEventArgs> Started;
        public event EventHandler<ProgressEventArgs> Progress;
        public event EventHandler<MessageEventArgs> Message;
        public event EventHandler<ErrorEventArgs> Error;
        public event EventHandler<CompleteEventArgs> Complete;

        /// <summary>
        /// Null until Handle is first read, and reset to null by Dispose.
        /// </summary>
        private int? _handle;

        public int Handle
        {
            get
            {
                // The first read calls CreateHandle and caches the value, so later reads return
                // the same handle; after Dispose the next read creates a new one.
                return _handle ?? (int)(_handle = CreateHandle());
            }
        }

        public async Task<ResultStatus> ExecuteAsync(CancellationToken cancel)
        {
            
            // Captured by the complete callback below; if that callback never runs, the task
            // returns the default status.
            var result = default(ResultStatus);
            int handle = Handle;

            return await Task.Factory.StartNew(() =>
            {
                // Cancelling the token asks the native engine to cancel the handle read before the
                // task started.
                cancel.Register(() =>
                {
                    Console.WriteLine("Cancelled");
                    JalleroWrapper.Physical_Cancel(handle);
                });

                // The observer is attached before the run starts, so a start, progress or message
                // callback from the run can reach the events; each event is raised with this
                // engine as sender.
                JalleroWrapper.Physical_AddObserver(handle, IntPtr.Zero,
                    new StartCallback((context, id) =>
                    {
                        Started?.Invoke(this, new CommonEventArgs(id));
                    }),
                    new ChangedProgressCallback((context, id, progress, progressMax) =>
                    {
                        Progress?.Invoke(this, new ProgressEventArgs(id, progress, progressMax));
                    }),
                    new MessageCallback((context, id, code, message) => { Message?.Invoke(this, new MessageEventArgs(id, code, message)); }),
                    new CompleteCallback((context, id, status) =>
                    {
                        result = status;
                        Complete?.Invoke(this, new CompleteEventArgs(id, status));
                    }),
                    new ErrorCallback((context, id, message, code) => { Error?.Invoke(this, new ErrorEventArgs(id, message, code)); })
                );

                Console.WriteLine($"ExecuteAsync {handle}");

                JalleroWrapper.Physical_ExecuteAsync(handle);

                Console.WriteLine("Waiting for completion...");

                // Blocks the worker thread until the native run finishes, by which time the
                // complete callback has stored the status.
                JalleroWrapper.Physical_Wait(handle);

                Console.WriteLine("Completed");

                return result;

            });
        }



        protected CommonEngine()
        {
            // Native libraries are resolved before any handle can be created.
            JalleroWrapper.ResolveLibraries();
        }

        protected virtual void Dispose(bool disposing)
        {
            UnsubscribeEvents();
        }


        public void UnsubscribeEvents()
        {
            Started = null;
            Progress = null;
            Message = null;
            Error = null;
            Complete = null;
        }

        public virtual void Stop()
        {
            // Checks the field rather than Handle, so calling Stop never creates a handle just to
            // cancel it.
            if(_handle != null)
                JalleroWrapper.Physical_Cancel(Handle);
        }

        public abstract string DumpSettings();

        public void Dispose()
        {
            // Does nothing when no handle was ever created.
            if (_handle != null)
            {
                JalleroWrapper.Physical_CloseHandle(Handle);
                _handle = null;
                JalleroWrapper.UnloadLibrary();
            }
        }

        public void SetLogName(string logFilePath)
        {
            LogToConsole(logFilePath);

            // A null or empty path is only written to the console; otherwise reading Handle here
            // creates the handle if needed.
            if (!string.IsNullOrEmpty(logFilePath))
            {
                JalleroWrapper.Physical_SetLogName(Handle, logFilePath);
            }
                
        }


        protected void LogToConsole<T>(T args = default(T), [CallerMemberName] string method = null)
        {
            Console.WriteLine($"{method} {args}");
        }

        protected void LogMethodToConsole([CallerMemberName] string method = null)
        {
            LogToConsole<object>(method: method);
        }

        /// <summary>
        /// Creates the handle or the object used to interact with the wrapped unmanaged method
        /// </summary>
        /// <returns></returns>
        protected abstract int CreateHandle();
        
    }
}

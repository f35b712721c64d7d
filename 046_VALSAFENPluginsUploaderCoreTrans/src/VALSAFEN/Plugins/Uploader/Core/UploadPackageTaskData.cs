/*
 * Runs one package upload on a thread-pool task started at construction, passing this object to
 * the upload delegate as its pause and cancel handle, with the caller's Operation.Current carried
 * over. Disposing releases the pause event and the given cancellation source.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Operations;
using VALSAFEN.Client.Core.Engines.Backup;

namespace VALSAFEN.Plugins.Uploader.Core
{
    public sealed class UploadPackageTaskData : IDisposable
    {
        private bool _disposed;

        public Task<Queue<ICloudPackage>> UploadTask { get; }

        public ICloudPackage Package { get; }

        public CancellationTokenSource CancelSource { get; }
        /// <summary>
        /// Starts signaled, meaning not paused.
        /// </summary>
        public ManualResetEventSlim PauseUploadEvent { get; }=new ManualResetEventSlim(true);

        public UploadPackageTaskData(Func<UploadPackageTaskData, Queue<ICloudPackage>> upload,
            ICloudPackage pack, CancellationTokenSource cancelSource)
        {
            // Captured on the calling thread so the task can restore it.
            var op = Operation.Current;
            Package = pack;
            CancelSource = cancelSource;
            // UploadTask may still be unassigned when upload runs; a token cancelled beforehand
            // keeps the delegate from running.
            UploadTask = Task<Queue<ICloudPackage>>.Factory.StartNew(() =>
            {
                Operation.Current = op;
                return upload(this);
            }, cancelSource.Token, TaskCreationOptions.None, TaskScheduler.Default);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private void Dispose(bool disposing)
        {
            if (_disposed)
                return;
            // The finalizer path skips disposing the managed fields.
            if (!disposing)
                return;
            PauseUploadEvent?.Dispose();
            CancelSource?.Dispose();
            _disposed = true;
        }
        ~UploadPackageTaskData()
        {
            Dispose(false);
        }

        public void ContinueUpload()
        {
            PauseUploadEvent.Set();
        }
        public void PauseUpload()
        {
            PauseUploadEvent.Reset();
        }

    }
}

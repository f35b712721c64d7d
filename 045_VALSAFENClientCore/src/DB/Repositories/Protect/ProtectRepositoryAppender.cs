using Operations;
using Operations.Logger;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;
using VALSAFEN.Client.Core.Engine;
using VALSAFEN.Client.Core.Engine.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace VALSAFEN.Client.Core.DB.Repositories.Protect
{
    /// <summary>
    /// Class precases ProtectRecords and append them to the ProtectRepository according to the rules
    /// To improve performance this class saves records to the repository when the buffer reaches certaint amount of 
    /// records and when the user defined amount of time passes.
    /// Once the user calls Flush() the class saves all buffer to the repository and stops itself.
    /// </summary>
    public class ProtectRepositoryAppender : IFileEventListener, IFileErrorListener
    {
        /// <summary>
        /// The buffer is written once it holds more than this many distinct paths, so at 501
        /// records.
        /// </summary>
        private const int ForceSaveQuantity = 500;
        /// <summary>
        /// Saves occur at most one minute after the last append, unless the size limit is reached
        /// first.
        /// </summary>
        private const int SaveDelayMilliseconds = 60000;

        private readonly CancellationToken _cancel;
        private readonly IProtectRepository _protectRepository;
        private readonly Dictionary<string, IProtectRecord> _buffer = new Dictionary<string, IProtectRecord>();
        private readonly Timer _saveTimer;
        private readonly object _syncObj = new object();
        private bool _flushed;

        public ProtectRepositoryAppender(IProtectRepository protectRepository, CancellationToken cancel)
        {
            // Passing -1 to Timer means the timer is disabled.
            const int milliseconds = -1;

            protectRepository.AgainstNull("protectRepository");

            _protectRepository = protectRepository;
            _cancel = cancel;
            // Created disabled; the first Append arms it.
            _saveTimer = new Timer(SaveBufferByTimer, null, milliseconds, milliseconds);
            // Cancellation stops further timed saves but does not write what is still buffered.
            cancel.Register(
                () =>
                {
                    lock (_syncObj)
                    {
                        if (!_flushed)
                        {
                            _saveTimer.Change(milliseconds, milliseconds);
                        }
                    }
                });
        }

        /// <summary>
        /// Final write of the buffer; after this, appends no longer restart the timer.
        /// </summary>
        public void Flush()
        {
            const int milliseconds = -1;

            lock (_syncObj)
            {
                _flushed = true;
                _saveTimer.Change(milliseconds, milliseconds);
                // The timer is disposed while the lock is held, so a callback waiting on the lock
                // may run after disposal.
                _saveTimer.Dispose();

                if (_buffer.Count > 0)
                {
                    // Unlike the size- and timer-triggered writes, an exception from this write
                    // reaches the caller.
                    SaveBuffer();
                }
            }
        }

        public void OnHashCalculated(IProtectRecord record)
        {
            Append(record);
        }

        void IFileErrorListener.OnFailed(string path, Exception exception)
        {
        }

        void IFileEventListener.OnProgress(IProgressItem item)
        { 
        }

        void IFileEventListener.OnProtected(IProtectRecord record)
        {
            Append(record);
        }

        void IFileEventListener.OnSkipped(string path)
        {
        }

        void IFileEventListener.OnUnchanged(IProtectRecord record)
        {
            Append(record);
        }

        /// <summary>
        /// Append record to buffer according to the rules
        /// </summary>
        /// <param name="record"></param>
        private void Append(IProtectRecord record)
        {
            // Checked before the lock, so no record is buffered once cancellation is requested.
            _cancel.ThrowIfCancellationRequested();

            lock (_syncObj)
            {
                // Keyed by path: a later record for the same file replaces the earlier one, so
                // only the newest is saved.
                _buffer[record.Path] = record;
                if (_buffer.Count > ForceSaveQuantity)
                {
                    using (var op = this.Operation("ProtectRepositoryAppender: Saving buffer by Quantity"))
                    {
                        try
                        {
                            SaveBuffer();
                        }
                        catch (Exception e)
                        {
                            op.Error(e, "Exception occured");
                        }
                    }
                }
                else
                {
                    // Each append pushes the save back by a full delay, so steady traffic under
                    // the limit delays timed saves.
                    StartTimer();
                }
            }
        }

        /// <summary>
        /// Save buffer to the repository
        /// </summary>
        private void SaveBuffer()
        {
            lock (_syncObj)
            {
                // Buffer is cleared only after Write succeeds, so if Write fails those records are
                // kept for another try.
                var toSave = _buffer.Values.ToArray();
                _protectRepository.Write(toSave);
                _buffer.Clear();
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread; errors are logged and swallowed so the process keeps
        /// running.
        /// </summary>
        private void SaveBufferByTimer(object obj)
        {
            lock (_syncObj)
            {
                using (var op = this.Operation("ProtectRepositoryAppender: Saving buffer by Timer"))
                {
                    try
                    {
                        SaveBuffer();
                    }
                    catch (Exception e)
                    {
                        op.Error(e, "Exception occured");
                    }
                }
            }
        }

        /// <summary>
        /// Start timer to save ProtectRecords
        /// </summary>
        private void StartTimer()
        {
            // Checked again under the lock, because Flush may set _flushed between the two checks.
            if (!_flushed)
            {
                lock (_syncObj)
                {
                    if (!_flushed)
                    {
                        const int infinity = -1;
                        // The second argument turns off repeating: the timer fires once, and the
                        // next Append arms it again.
                        _saveTimer.Change(SaveDelayMilliseconds, infinity);
                    }
                }
            }
        }
    }
}

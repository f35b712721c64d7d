using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Operations;
using Operations.Logger;
using VALSAFEN.Client.Core.Engines.Domain;
using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
    /// <summary>
    /// Gathers data units into batches of one processor type and runs the batches, at most
    /// ThreadLimit at a time. A batch is released to the waiting line when it holds MinBatchCount
    /// units and MinBatchSize bytes, or MaxBatchCount units; RunAllWaiting releases the last,
    /// partly filled one. The figures count the batches not yet completed; a completed batch is
    /// handed to the completion action and leaves the queue.
    /// </summary>
    public abstract class RecoveryBatchProcessorQueueBase<T> : Logged, IBatchProcessorsQueue
        where T : RecoveryBatchProcessorBase
    {
        private readonly object _sync = new object();
        private readonly Action<IRecoveryBatchProcessor> _onBatchCompleted;
        private readonly Queue<T> _waiting = new Queue<T>();
        private readonly List<T> _running = new List<T>();
        private T _current;
        private bool _paused;

        protected RecoveryBatchProcessorQueueBase(IRecoverySession recoverySession, Action<IRecoveryBatchProcessor> onBatchCompleted)
        {
            RecoverySession = Guard.AgainstNull(recoverySession, "recoverySession");
            _onBatchCompleted = Guard.AgainstNull(onBatchCompleted, "onBatchCompleted");
        }

        protected IRecoverySession RecoverySession { get; }

        protected IRecoveryContext RecoveryContext => RecoverySession.RecoveryContext;

        public abstract int MinBatchCount { get; }

        public abstract int MaxBatchCount { get; }

        public abstract long MinBatchSize { get; }

        public abstract int ThreadLimit { get; }

        public abstract bool TryEnqueue(DataUnit dataUnit);

        protected abstract T CreateNewBatchProcessor();

        protected void Enqueue(DataUnit dataUnit)
        {
            lock (_sync)
            {
                if (_current == null)
                    _current = CreateNewBatchProcessor();
                _current.AddToBatch(dataUnit);

                if (_current.TotalCount >= MaxBatchCount ||
                    (_current.TotalCount >= MinBatchCount && _current.TotalSize >= MinBatchSize))
                {
                    ReleaseCurrent();
                    StartWaiting();
                }
            }
        }

        public void RunAllWaiting()
        {
            lock (_sync)
            {
                ReleaseCurrent();
                StartWaiting();
            }
        }

        public void WaitAll()
        {
            lock (_sync)
            {
                while (_current != null || _waiting.Count > 0 || _running.Count > 0)
                {
                    // A batch still being filled or waiting only moves on through RunAllWaiting
                    // or a finished batch, both of which pulse.
                    if (_current != null || (_running.Count == 0 && !_paused))
                    {
                        ReleaseCurrent();
                        StartWaiting();
                    }
                    Monitor.Wait(_sync, 500);
                }
            }
        }

        public void PauseAll()
        {
            lock (_sync)
            {
                _paused = true;
                foreach (var processor in _running)
                    processor.Pause();
            }
        }

        public void ResumeAll()
        {
            lock (_sync)
            {
                _paused = false;
                foreach (var processor in _running)
                    processor.Resume();
                StartWaiting();
            }
        }

        private void ReleaseCurrent()
        {
            if (_current == null)
                return;
            _waiting.Enqueue(_current);
            _current = null;
        }

        private void StartWaiting()
        {
            while (!_paused && _waiting.Count > 0 && _running.Count < Math.Max(1, ThreadLimit))
            {
                var processor = _waiting.Dequeue();
                _running.Add(processor);
                Operation parentOp = Operation.Current;
                Task.Factory.StartNew(() => Run(processor, parentOp), TaskCreationOptions.LongRunning);
            }
        }

        private void Run(T processor, Operation parentOp)
        {
            Operation.Current = parentOp;
            try
            {
                processor.State = RecoveryBatchProcessorBase.States.Recovery;
                processor.Recover();
            }
            catch (Exception e)
            {
                if (!(e is OperationCanceledException))
                    Log.Error(e, "Recovery batch {0} failed", processor.Id);
            }
            finally
            {
                lock (_sync)
                {
                    _running.Remove(processor);
                    _onBatchCompleted(processor);
                    StartWaiting();
                    Monitor.PulseAll(_sync);
                }
            }
        }

        private IEnumerable<T> Processors
        {
            get
            {
                lock (_sync)
                {
                    var all = _running.Concat(_waiting).ToList();
                    if (_current != null)
                        all.Add(_current);
                    return all;
                }
            }
        }

        public long TotalSize => Processors.Sum(p => p.TotalSize);

        public int TotalCount => Processors.Sum(p => p.TotalCount);

        public long InProgressSize => Processors.Sum(p => p.InProgressSize);

        public long FailedSize => Processors.Sum(p => p.FailedSize);

        public int FailedCount => Processors.Sum(p => p.FailedCount);

        public int InProgressCount => Processors.Count(p => p.FileState != null && p.CompletedCount + p.FailedCount < p.TotalCount);

        public int CompletedCount => Processors.Sum(p => p.CompletedCount);

        public long CompletedSize => Processors.Sum(p => p.CompletedSize);

        public int ProcessorsInProgress
        {
            get { lock (_sync) return _running.Count; }
        }

        public int ProcessorsInWaiting
        {
            get { lock (_sync) return _waiting.Count; }
        }

        public IReadOnlyCollection<FileState> GetFileStates()
        {
            lock (_sync)
                return _running.Select(p => p.FileState).Where(s => s != null).ToList().AsReadOnly();
        }
    }
}

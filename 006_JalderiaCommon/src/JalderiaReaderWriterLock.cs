/*
 * Wraps System.Threading.ReaderWriterLock behind IJalderiaReaderWriterLock, forwarding every call
 * to one inner lock created in the constructor. Timeouts and release rules are those of that
 * class: it throws when a timeout expires or when a thread releases a lock it does not hold.
 */
using System;
using System.Threading;
using Jalderia.Base;
using Jalderia.Base.Tracing;

namespace Jalderia.Common
{
    public class JalderiaReaderWriterLock : IJalderiaReaderWriterLock, IDisposable
    {
        private ReaderWriterLock locker;

        public JalderiaReaderWriterLock()
        {
            locker = new ReaderWriterLock();
        }

        public void AcquireReaderLock(TimeSpan timeout)
        {
            locker.AcquireReaderLock(timeout);
        }

        public void AcquireWriterLock(TimeSpan timeout)
        {
            locker.AcquireWriterLock(timeout);
        }

        public void AcquireReaderLock(int millisecondsTimeout)
        {
            locker.AcquireReaderLock(millisecondsTimeout);
        }

        public void AcquireWriterLock(int millisecondsTimeout)
        {
            locker.AcquireWriterLock(millisecondsTimeout);
        }

        /// <summary>
        /// Frees every reader or writer hold the calling thread has, whatever its nesting count.
        /// </summary>
        public void ReleaseLock()
        {
            locker.ReleaseLock();
        }

        public void ReleaseReaderLock()
        {
            locker.ReleaseReaderLock();
        }

        public void ReleaseWriterLock()
        {
            locker.ReleaseWriterLock();
        }

        #region Implementation of IDisposable

        /// <summary>
        /// The explicit implementation makes this reachable only through IDisposable, and it
        /// releases nothing, so any held lock stays held until one of the release methods is
        /// called.
        /// </summary>
        void IDisposable.Dispose()
        {
        }

        #endregion
    }
}

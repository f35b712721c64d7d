/*
 * Exception type for smart scanner failures, with static helpers for a duplicate or missing filter
 * name and for stopping a scan. Each helper throws itself even though it is declared to return an
 * Exception, so a call written as throw Helper(...) fails inside the helper. Termination uses a
 * private subclass that outside code can catch only as SmartScannerException.
 */
using System;
using DorbeVex.Common;

namespace DorbeVex.Library.FileSystem.SmartScanner
{
    public class SmartScannerException: Exception
    {
        protected SmartScannerException(string message): base(message)
        {
        }

        public static Exception AccumulatorAlreadyExists(string accumulatorName)
        {
            throw new SmartScannerException(string.Format("Smart Scanner Filter with name '{0}' already present", accumulatorName));
        }

        public static Exception AccumulatorDoesntExists(string accumulatorName)
        {
            throw new SmartScannerException(string.Format("Smart Scanner Filter with name '{0}' doesn't exist", accumulatorName));
        }

        public static Exception Terminate()
        {
            throw new TerminateScanningException();
        }

        private class TerminateScanningException : SmartScannerException
        {
            public TerminateScanningException()
                : base("Smart Scanner Terminating".Fmt())
            {
            }
        }
    }
}

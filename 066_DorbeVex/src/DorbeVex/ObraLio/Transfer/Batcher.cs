/*
 * Adapts a transfer packet size between a floor and a ceiling, based on the outcomes callers
 * report. Every fifth success asks the subclass for a larger size. Each failure shrinks the size
 * through the subclass, never below floor. Once the size sits at floor, failures run a timer that
 * can end the transfer with LowBandwidthConnectionException. Subclasses supply only the grow,
 * shrink and Clone steps.
 */
using System;
using System.Diagnostics;
using VALSAFEN.SharedEverywhere;
using VALSAFEN.SharedContext;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.Exceptions;
using DorbeVex.Common;
using VALSAFEN.Client.Core.Settings;
using Resources = VALSAFEN.Client.Core.Properties.Resources;
using IBatcher = VALSAFEN.Client.Core.Engines.Backup.IBatcher;

namespace DorbeVex.ObraLio.Transfer
{
    public abstract class Batcher : Logged, IBatcher
    {
        public const int FailsLimit = 30;
        public const int SucceedLimit = 5;

        private readonly long ceiling;
        private readonly int floor;
        /// <summary>
        /// Read from Config once per instance; this is the time budget for failures at floor size,
        /// measured by throttleWatch.
        /// </summary>
        private readonly TimeSpan timeout = TimeSpan.FromMinutes(Config.Instance.TimeoutForBatcherFailsMin);
        private readonly Stopwatch throttleWatch = new Stopwatch();
        /// <summary>
        /// Failure counts keyed by packet size. A success at a size resets its count to zero, and a
        /// size that has failed FailsLimit (30) times is not grown into again.
        /// </summary>
        private readonly FailureContainer failureContainer = new FailureContainer();
        private int packetSize;
        private int succeeds;

        /// <summary>
        /// Besides the Guard calls, ceiling must exceed floor and start must lie within [floor,
        /// ceiling]. For example, (4 MB, 32 KB, 16 KB) throws ArgumentException.
        /// </summary>
        protected Batcher(long ceiling, int floor, int start)
        {
            Guard.AgainstLessOrEqualsZerro(floor, "floor");
            Guard.AgainstLessOrEqualsZerro(ceiling, "ceiling");

            if (ceiling <= floor)
                throw new ArgumentException("Ceiling should be bigger than floor.");
            if (start < floor || start > ceiling)
                throw new ArgumentException("Start should be between ceiling and floor.");

            this.floor = floor;
            this.ceiling = ceiling;
            packetSize = start;
        }

        public int PacketSize
        {
            get { return packetSize; }
        }

        public int Succeeds
        {
            get { return succeeds; }
        }

        public long Ceiling
        {
            get { return ceiling; }
        }

        public int Floor
        {
            get { return floor; }
        }

        public int Succeed()
        {
            // Every success stops and zeroes the stopwatch, so the floor timeout only measures
            // failures since the last success.
            throttleWatch.Reset();
            succeeds += 1;
            failureContainer[packetSize] = 0;

            // Failed never resets succeeds, so this counts every fifth success overall, not a
            // consecutive run. With the exponential subclass at 128 KB, the fifth success proposes
            // 256 KB, and the counter restarts at 0 whether or not the new size is taken.
            if (succeeds == SucceedLimit)
            {
                var newPackageSize = IncreasePacketSize(packetSize);
                if (newPackageSize <= ceiling && failureContainer[newPackageSize] < FailsLimit)
                {
                    packetSize = newPackageSize;
                    Log.Debug("Batcher: moving batch size up, new size is {0}", ((long)packetSize).ToSizeString());
                }

                succeeds = 0;
                return SucceedLimit;
            }

            return succeeds;
        }

        public int Failed()
        {
            // The indexer reads 0 for a size it has not seen, so the first failure at a size
            // returns 1.
            var failures = ++failureContainer[packetSize];

            if (packetSize == floor)
            {
                // Start has no further effect on a stopwatch that is already running, so elapsed
                // time keeps adding up from the first floor failure after the last success.
                throttleWatch.Start();
                Log.Debug("Batcher: remains minimal batch size, on {0} failsing", timeout - throttleWatch.Elapsed);
                
                // The exception is thrown only by a failure that arrives after the timeout has
                // passed. Failures inside the window just return their counts.
                if (throttleWatch.Elapsed > timeout)
                {
                    throw new LowBandwidthConnectionException(
                        string.Format(Resources.Batcher_Failed_, packetSize, failures));
                }
            }

            // A decreased value below Floor is raised to Floor, so later failures run the timer.
            if (packetSize > floor)
            {
                packetSize = Math.Max(DecreasePacketSize(packetSize), floor);
                Log.Debug("Batcher: there's an error between appliances, switching to smaller chunks, packet size is {0}",
                    ((long)packetSize).ToSizeString());
            }

            // The returned value is the failure count of the size that failed, not of the size now
            // in use.
            return failures;
        }

        public abstract IBatcher Clone();

        protected abstract int IncreasePacketSize(int oldSize);

        protected abstract int DecreasePacketSize(int oldSize);
    }
}

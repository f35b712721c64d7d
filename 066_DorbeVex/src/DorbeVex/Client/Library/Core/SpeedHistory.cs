using System;
using System.Collections.Generic;

namespace DorbeVex.Client.Library.Core
{
    /// <summary>
    /// The last <see cref="Size"/> transfer speeds (bytes per second) with the time each was
    /// taken, oldest first, as FrmSpeedTrack draws them. Samples may be added on any thread;
    /// ValueAdded is raised on the adding thread.
    /// </summary>
    public class SpeedHistory
    {
        private readonly LinkedList<KeyValuePair<DateTime, long>> history = new LinkedList<KeyValuePair<DateTime, long>>();

        public SpeedHistory(byte size)
        {
            this.Size = size;
        }

        public event Action ValueAdded;

        /// <summary>
        /// How many samples are kept; FrmSpeedTrack divides its width into this many slots.
        /// </summary>
        public byte Size { get; private set; }

        /// <summary>
        /// A copy of the samples, oldest first.
        /// </summary>
        public IList<KeyValuePair<DateTime, long>> History
        {
            get
            {
                lock (this.history)
                    return new List<KeyValuePair<DateTime, long>>(this.history);
            }
        }

        public void Add(long speed)
        {
            lock (this.history)
            {
                this.history.AddLast(new KeyValuePair<DateTime, long>(DateTime.Now, speed));
                while (this.history.Count > this.Size)
                    this.history.RemoveFirst();
            }

            Action handler = this.ValueAdded;
            if (handler != null)
                handler();
        }
    }
}

/*
 * Bounded producer-consumer queue guarded by one monitor: Enqueue waits while the queue is full,
 * Dequeue waits while it is empty, and each successful call pulses all waiters. Quit sets a flag
 * that wakes every waiter and makes later enqueues fail.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using VALSAFEN.Client.Core.Logging;

namespace VALSAFEN.Client.Core.Threading
{
    public class BlockingQueue<T>
    {
        private readonly int capacity;
        private bool quit;
        private readonly object key = new object();
        private readonly Queue<T> queue = new Queue<T>();

        public BlockingQueue(int capacity)
        {
            if (capacity < 0)
                throw new ArgumentException("capacity cannot be negative");
            this.capacity = capacity;
        }

        public void Quit()
        {
            lock (key)
            {
                this.quit = true;
                Monitor.PulseAll(key);
            }
        }

        public bool Enqueue(T t)
        {
            lock (key)
            {
                // With capacity 0, Count >= 0 always holds, so Enqueue waits here until Quit and
                // then returns false.
                while (!this.quit && this.queue.Count >= this.capacity)
                {
                    Monitor.Wait(key);
                }

                if (this.quit)
                    return false;

                this.queue.Enqueue(t);
                Monitor.PulseAll(key);
                return true;
            }
        }
        
        public bool Dequeue(out T t)
        {
            lock (key)
            {
                while (!this.quit && this.queue.Count == 0)
                {
                    Monitor.Wait(key);
                }

                t = default(T);
                // After Quit, items still queued are handed out until the queue is empty; only
                // then does Dequeue return false with t at its default.
                if (this.queue.Count == 0)
                    return false;

                t = this.queue.Dequeue();
                Monitor.PulseAll(key);
                return true;
            }
        }
    }
}

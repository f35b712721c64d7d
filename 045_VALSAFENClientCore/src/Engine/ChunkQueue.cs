using System;

namespace VALSAFEN.Client.Core.Engine
{
    /// <summary>
    /// Byte queue of an upload stream: written bytes wait here until the server confirms them.
    /// Peek returns a copy of the first bytes without removing them.
    /// </summary>
    internal class ChunkQueue
    {
        private byte[] buffer;
        private int start;
        private int length;

        public ChunkQueue(int capacity)
        {
            buffer = new byte[capacity];
        }

        public int Length
        {
            get { return length; }
        }

        public void Enqueue(byte[] data, int offset, int count)
        {
            if (start + length + count > buffer.Length)
            {
                var grown = new byte[Math.Max(buffer.Length, length + count)];
                Buffer.BlockCopy(buffer, start, grown, 0, length);
                buffer = grown;
                start = 0;
            }
            Buffer.BlockCopy(data, offset, buffer, start + length, count);
            length += count;
        }

        /// <summary>
        /// The first count bytes, or null while fewer are queued.
        /// </summary>
        public byte[] Peek(int count)
        {
            if (count > length)
                return null;
            var result = new byte[count];
            Buffer.BlockCopy(buffer, start, result, 0, count);
            return result;
        }

        public byte[] PeekAll()
        {
            return Peek(length);
        }

        public void Dequeue(int count)
        {
            count = Math.Min(count, length);
            start += count;
            length -= count;
            if (length == 0)
                start = 0;
        }

        public byte[] DequeueAll()
        {
            var result = PeekAll();
            Dequeue(length);
            return result;
        }
    }
}

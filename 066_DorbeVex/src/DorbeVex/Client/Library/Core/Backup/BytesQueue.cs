/*
 * A growable FIFO byte buffer: Enqueue appends at Length and enlarges the backing array when free
 * space runs short, while Peek and Dequeue read fixed-size chunks from the front. Dequeue also
 * moves the rest of the buffer into a new array. Reads succeed only when at least one whole chunk
 * is buffered, and otherwise return null.
 */
using System;
using VALSAFEN.Client.Core;
using VALSAFEN.SharedContext;

namespace DorbeVex.Client.Library.Core.Backup
{
    public class BytesQueue
    {
        /// <summary>
        /// Capacity must be positive; it is both the initial array size and the growth step.
        /// </summary>
        public BytesQueue(int capacity = 1024 * 1024)
        {
            Capacity = Guard.AgainstLessOrEqualsZerro(capacity, nameof(capacity));
            Capacity = capacity;
            _bytes = new byte[Capacity];
        }
        private byte[] _bytes;
        public int Capacity { get; }
        public int PacketsCount(int packetSize)
        {
            if(packetSize <= 0) throw new ArgumentException("Параметр метода не может быть меньше нуля");
            return Length / packetSize;
        }
        public int Length { get; private set; }
        public byte[] PeekAll()
        {
            return Length == 0 ? Array.Empty<byte>() : Peek(Length);
        }
        public byte[] Peek(int count)
        {
            // Returns null when fewer than count bytes are buffered: Length 5 and count 8 give 0
            // packets.
            return PacketsCount(count) == 0 ? null : Pop(count, false);
        }
        public byte[] Dequeue(int count)
        {
            return PacketsCount(count) == 0 ? null : Pop(count, true);
        }

        private byte[] Pop(int count , bool isRemove)
        {
            var result = new byte[count];
            Buffer.BlockCopy(_bytes, 0, result, 0, count);
            if (!isRemove) return result;
            // The new array leaves out the first count bytes, so the backing array shrinks by
            // count instead of keeping its size.
            var remBytes = new byte[_bytes.Length - count];
            Buffer.BlockCopy(_bytes, count, remBytes, 0, remBytes.Length);
            _bytes = remBytes;
            Length = Length - count;
            return result;
        }

        public void Enqueue(byte[] bytes)
        {
            Guard.AgainstNull(bytes, nameof(bytes));
            Enqueue(bytes, 0 ,bytes.Length);
        }

        public void Enqueue(byte[] bytes , int offset , int count)
        {
            Guard.AgainstNull(bytes, nameof(bytes));
            if (_bytes.Length - Length < count)
            {
                var len = _bytes.Length;
                // Grows by Capacity, or by Capacity plus count when count alone exceeds Capacity:
                // with Capacity 4 and a full 4-byte array, enqueuing 10 bytes gives an 18-byte
                // array.
                var tmp = new byte[len + (count > Capacity?Capacity + count:Capacity)];
                Buffer.BlockCopy(_bytes, 0, tmp, 0, len);
                _bytes = tmp;
            }
            Buffer.BlockCopy(bytes, offset, _bytes, Length, count);
            Length += count;
        }
    }
}

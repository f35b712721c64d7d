/*
 * Keeps the newest MaxBufferSize bytes of a sequence of appended arrays, holding the arrays by
 * reference in a queue. Old arrays are dropped lazily, only when the held total exceeds
 * MaxBufferSize times the over-usage factor, and again before each ToArray. AddedSize and
 * RemovedSize track the bytes added and dropped, and CutOffset is the position where the retained
 * tail starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALSAFEN.Client.Core.Tools
{
    public class CyclicByteBuffer
    {
        private readonly int _maxOverUsageTimes;
        private int MaxBufferSize { get; }

        public long AddedSize { get; private set; }
        public long RemovedSize { get; private set; }

        public long CutOffset => Math.Max(0, AddedSize - MaxBufferSize);

        private readonly Queue<byte[]> _buffers = new Queue<byte[]>();

        public CyclicByteBuffer(int maxBufferSize, int maxOverUsageTimes = 20)
        {
            MaxBufferSize = Guard.AgainstLessOrEqualsZerro(maxBufferSize, nameof(maxBufferSize));
            _maxOverUsageTimes = Guard.AgainstLessOrEqualsZerro(maxOverUsageTimes, nameof(maxOverUsageTimes));
        }

        public void Add(byte[] buffer)
        {
            if (!buffer.Any())
                return;

            _buffers.Enqueue(buffer);
            AddedSize += buffer.Length;

            if (_buffers.Count > 1 && AddedSize - RemovedSize > MaxBufferSize * _maxOverUsageTimes)
                Compact();
        }

        private void Compact()
        {
            var count = _buffers.Sum(item => item.Length);
            var cutStep = 0;

            // Whole arrays are dropped from the front only while the rest still exceeds
            // MaxBufferSize, so up to one extra array's worth stays; e.g. a limit of 10 with
            // arrays 4,4,4,4 drops one and keeps 12 bytes.
            while (_buffers.Count > 1 && count - cutStep - _buffers.Peek().Length > MaxBufferSize)
                cutStep += _buffers.Dequeue().Length;

            RemovedSize += cutStep;
        }

        public byte[] ToArray()
        {
            Compact();

            var actualSize = (int)Math.Min(MaxBufferSize, AddedSize - RemovedSize);
            var result = new byte[actualSize];

            var list = _buffers.ToArray();

            var totalSize = 0;
            // Walks back from the newest array until the tail covers actualSize, then copies
            // forward past the surplus; with arrays 4,4,4 and size 10 the start offset is 2,
            // giving 2+4+4 bytes.
            for (var i = list.Length - 1; i >= 0; i--)
            {
                totalSize += list[i].Length;
                if (totalSize            >= actualSize)
                {
                    var resultOffset = 0;
                    var intermediateOffset = totalSize - actualSize;

                    for (var index = i; index < _buffers.Count; index++)
                    {
                        var bytes = list[index];
                        Array.Copy(bytes, intermediateOffset, result, resultOffset, bytes.Length - intermediateOffset);
                        resultOffset += bytes.Length - intermediateOffset;
                        intermediateOffset = 0;
                    }
                    break;
                }
            }

            return result;
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using VALSAFEN.BlockHashDelta.Exceptions;

namespace VALSAFEN.BlockHashDelta
{
    /// <summary>
    /// Writes a delta of a new version against the block hashes of the last one: "BHDL", block
    /// size, new length, then per block either a copy of the same-numbered baseline block (its hash
    /// is unchanged) or the block's bytes. The new version's hashes go to the hash stream.
    /// </summary>
    public class BlockHashDeltaWriter
    {
        internal const int Magic = 0x4C444842; // "BHDL"
        internal const byte OpEnd = 0;
        internal const byte OpCopy = 1;
        internal const byte OpData = 2;

        public void WriteDelta(BlockHashReader baseLine, BlockReader newVersion, BlockHashWriter hashWriter, Stream delta, Stream newHashes)
        {
            if (baseLine.BlockSize != newVersion.BlockSize)
                throw new InvalidFileFormatException("Block sizes of baseline and new version differ.");

            var ops = new MemoryStream();
            var opWriter = new BinaryWriter(ops);
            var hashes = new List<uint>();
            var buffer = new byte[newVersion.BlockSize];
            long length = 0;
            int count;
            while ((count = newVersion.ReadBlock(buffer)) > 0)
            {
                uint hash = hashWriter.Calculator.Calc(buffer, count);
                int index = hashes.Count;
                bool sameAsBase = index < baseLine.Count && baseLine[index] == hash
                                  && BaseBlockLength(baseLine, index) == count;
                if (sameAsBase)
                {
                    opWriter.Write(OpCopy);
                    opWriter.Write(index);
                }
                else
                {
                    opWriter.Write(OpData);
                    opWriter.Write(count);
                    opWriter.Write(buffer, 0, count);
                }
                hashes.Add(hash);
                length += count;
            }
            opWriter.Write(OpEnd);
            opWriter.Flush();

            var writer = new BinaryWriter(delta);
            writer.Write(Magic);
            writer.Write(newVersion.BlockSize);
            writer.Write(length);
            writer.Flush();
            ops.Position = 0;
            ops.CopyTo(delta);
            delta.Flush();

            BlockHashWriter.Write(newHashes, newVersion.BlockSize, length, hashes);
        }

        private static long BaseBlockLength(BlockHashReader baseLine, int index)
        {
            return Math.Min(baseLine.BlockSize, baseLine.SourceLength - (long)index * baseLine.BlockSize);
        }
    }

    /// <summary>
    /// Reads the new version back from the last version's bytes and a delta; a delta that is not
    /// in block hash form throws InvalidFileFormatException from the constructor.
    /// </summary>
    public class BlockHashDeltaReadStream : Stream
    {
        private readonly Stream baseLine;
        private readonly BinaryReader delta;
        private readonly int blockSize;
        private readonly long length;
        private byte[] current = new byte[0];
        private int currentOffset;
        private long position;
        private bool ended;

        public BlockHashDeltaReadStream(Stream baseLine, Stream delta)
        {
            this.baseLine = baseLine;
            this.delta = new BinaryReader(delta);
            try
            {
                if (this.delta.ReadInt32() != BlockHashDeltaWriter.Magic)
                    throw new InvalidFileFormatException("Not a block hash delta.");
                blockSize = this.delta.ReadInt32();
                length = this.delta.ReadInt64();
            }
            catch (EndOfStreamException e)
            {
                throw new InvalidFileFormatException("Block hash delta is truncated.", e);
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int total = 0;
            while (total < count)
            {
                if (currentOffset == current.Length && !NextBlock())
                    break;
                int n = Math.Min(count - total, current.Length - currentOffset);
                Buffer.BlockCopy(current, currentOffset, buffer, offset + total, n);
                currentOffset += n;
                total += n;
            }
            position += total;
            return total;
        }

        private bool NextBlock()
        {
            if (ended)
                return false;
            byte op = delta.ReadByte();
            switch (op)
            {
                case BlockHashDeltaWriter.OpCopy:
                    int index = delta.ReadInt32();
                    baseLine.Seek((long)index * blockSize, SeekOrigin.Begin);
                    var block = new byte[blockSize];
                    int read = 0, n;
                    while (read < blockSize && (n = baseLine.Read(block, read, blockSize - read)) > 0)
                        read += n;
                    if (read < blockSize)
                        Array.Resize(ref block, read);
                    current = block;
                    break;
                case BlockHashDeltaWriter.OpData:
                    current = delta.ReadBytes(delta.ReadInt32());
                    break;
                case BlockHashDeltaWriter.OpEnd:
                    ended = true;
                    return false;
                default:
                    throw new InvalidDataException("Unknown block hash delta operation " + op);
            }
            currentOffset = 0;
            return true;
        }

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => false;
        public override long Length => length;

        public override long Position
        {
            get => position;
            set => throw new NotSupportedException();
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
    }
}

namespace VALSAFEN.BlockHashDelta.Exceptions
{
    [Serializable]
    public class InvalidFileFormatException : Exception
    {
        public InvalidFileFormatException(string message) : base(message)
        {
        }

        public InvalidFileFormatException(string message, Exception inner) : base(message, inner)
        {
        }

        protected InvalidFileFormatException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}

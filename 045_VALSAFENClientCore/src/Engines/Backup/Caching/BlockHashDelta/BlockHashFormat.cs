using System;
using System.Collections.Generic;
using System.IO;
using Force.Crc32;
using VALSAFEN.BlockHashDelta.Exceptions;

namespace VALSAFEN.BlockHashDelta
{
    /// <summary>
    /// CRC32C of one block; the hash kept in a block hash (.bh) file.
    /// </summary>
    public class Crc32CHashCalculator
    {
        public uint Calc(byte[] buffer, int count)
        {
            return Crc32CAlgorithm.Compute(buffer, 0, count);
        }
    }

    /// <summary>
    /// Reads a stream in blocks of a fixed size; only the last block may be shorter.
    /// </summary>
    public class BlockReader
    {
        private readonly Stream stream;

        public BlockReader(Stream stream, int blockSize)
        {
            this.stream = stream;
            BlockSize = blockSize;
        }

        public int BlockSize { get; }

        /// <summary>
        /// Fills buffer with the next block and returns its length, 0 at the end.
        /// </summary>
        public int ReadBlock(byte[] buffer)
        {
            int total = 0;
            int read;
            while (total < BlockSize && (read = stream.Read(buffer, total, BlockSize - total)) > 0)
                total += read;
            return total;
        }
    }

    /// <summary>
    /// Writes a block hash file: "BHSH", block size, source length, block count, one CRC32C per
    /// block, and a CRC32C over those hashes that CheckForIntegrity verifies.
    /// </summary>
    public class BlockHashWriter
    {
        internal const int Magic = 0x48534842; // "BHSH"

        private readonly Crc32CHashCalculator calculator;

        public BlockHashWriter(Crc32CHashCalculator calculator)
        {
            this.calculator = calculator;
        }

        internal Crc32CHashCalculator Calculator => calculator;

        public void WriteBlockHash(BlockReader reader, Stream output)
        {
            var hashes = new List<uint>();
            long length = 0;
            var buffer = new byte[reader.BlockSize];
            int count;
            while ((count = reader.ReadBlock(buffer)) > 0)
            {
                hashes.Add(calculator.Calc(buffer, count));
                length += count;
            }
            Write(output, reader.BlockSize, length, hashes);
        }

        internal static void Write(Stream output, int blockSize, long sourceLength, IList<uint> hashes)
        {
            var writer = new BinaryWriter(output);
            writer.Write(Magic);
            writer.Write(blockSize);
            writer.Write(sourceLength);
            writer.Write(hashes.Count);
            var bytes = new byte[hashes.Count * 4];
            for (int i = 0; i < hashes.Count; i++)
                BitConverter.GetBytes(hashes[i]).CopyTo(bytes, i * 4);
            writer.Write(bytes);
            writer.Write(Crc32CAlgorithm.Compute(bytes));
            writer.Flush();
        }
    }

    /// <summary>
    /// Reads a block hash file; a stream that is not one throws InvalidFileFormatException.
    /// </summary>
    public class BlockHashReader
    {
        private readonly uint[] hashes;
        private readonly bool intact;

        public BlockHashReader(Stream stream)
        {
            var reader = new BinaryReader(stream);
            try
            {
                if (reader.ReadInt32() != BlockHashWriter.Magic)
                    throw new InvalidFileFormatException("Not a block hash file.");
                BlockSize = reader.ReadInt32();
                SourceLength = reader.ReadInt64();
                int count = reader.ReadInt32();
                var bytes = reader.ReadBytes(count * 4);
                hashes = new uint[bytes.Length / 4];
                for (int i = 0; i < hashes.Length; i++)
                    hashes[i] = BitConverter.ToUInt32(bytes, i * 4);
                intact = hashes.Length == count && reader.ReadUInt32() == Crc32CAlgorithm.Compute(bytes);
            }
            catch (EndOfStreamException e)
            {
                throw new InvalidFileFormatException("Block hash file is truncated.", e);
            }
        }

        public int BlockSize { get; }

        public long SourceLength { get; }

        public int Count => hashes.Length;

        public uint this[int index] => hashes[index];

        public bool CheckForIntegrity()
        {
            return intact;
        }
    }
}

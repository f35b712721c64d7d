/*
 * Turns a byte payload into a QR module grid. It picks the smallest version from 1 to 15 whose
 * data capacity fits the header and payload, then builds a byte-mode bit stream padded to that
 * capacity. It splits the stream into the version's blocks, appends Reed-Solomon bytes to each
 * block and interleaves them. QrMatrixBuilder then lays the codewords out at level M, so the
 * QrVersionTable capacities and the builder's level must agree.
 */
using System;

namespace Integration.QrCode
{
    public static class QrCodeEncoder
    {
        /// <summary>
        /// Throws ArgumentNullException for null input and ArgumentException when no version fits;
        /// an empty array still yields a version 1 symbol.
        /// </summary>
        public static bool[,] EncodeBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("data");
            int version = PickVersion(data.Length);
            QrVersionTable.VersionInfo info = QrVersionTable.Table[version];
            BitBuffer stream = BuildBitStream(data, version, info.DataCodewords * 8);
            byte[] interleaved = InterleaveWithEc(stream.ToBytes(), info);
            var builder = new QrMatrixBuilder(version, QrEcLevel.M);
            return builder.Build(interleaved);
        }

        /// <summary>
        /// For 20 bytes, version 1 needs 4 + 8 + 160 = 172 bits but has 128, while version 2 has
        /// 224, so version 2 is chosen.
        /// </summary>
        private static int PickVersion(int byteCount)
        {
            for (int v = 1; v <= QrVersionTable.MaxVersion; v++)
            {
                int charCountBits = QrVersionTable.CharCountIndicatorBits(v);
                int headerBits = 4 + charCountBits;
                int payloadBits = byteCount * 8;
                int capacityBits = QrVersionTable.Table[v].DataCodewords * 8;
                if (headerBits + payloadBits <= capacityBits) return v;
            }
            throw new ArgumentException(string.Format(
                "Payload of {0} bytes exceeds the supported QR capacity (level M, up to v{1}).",
                byteCount, QrVersionTable.MaxVersion));
        }

        private static BitBuffer BuildBitStream(byte[] data, int version, int capacityBits)
        {
            var buf = new BitBuffer();
            buf.AppendBits(0x4, 4);
            buf.AppendBits(data.Length, QrVersionTable.CharCountIndicatorBits(version));
            foreach (byte b in data)
            {
                buf.AppendBits(b, 8);
            }

            // PickVersion has already made sure the stream fits, so the terminator is up to four
            // zero bits and shrinks to zero when no space is left.
            int terminator = Math.Min(4, capacityBits - buf.Length);
            if (terminator > 0) buf.AppendBits(0, terminator);

            // Byte-aligning cannot overflow, because the capacity is a whole number of bytes.
            int toByte = (8 - (buf.Length % 8)) % 8;
            if (toByte > 0) buf.AppendBits(0, toByte);

            // For 5 bytes at version 1, 52 bits plus a 4-bit terminator make 7 bytes, so nine pad
            // bytes follow: EC, 11, EC, and so on.
            int remaining = (capacityBits - buf.Length) / 8;
            for (int i = 0; i < remaining; i++)
            {
                buf.AppendBits(i % 2 == 0 ? 0xEC : 0x11, 8);
            }
            return buf;
        }

        /// <summary>
        /// Group 1 blocks take the data first, then group 2 blocks take the rest in order. Each
        /// block gets EcCodewordsPerBlock EC bytes, and the output length equals TotalCodewords.
        /// </summary>
        private static byte[] InterleaveWithEc(byte[] dataCodewords, QrVersionTable.VersionInfo info)
        {
            int blockCount = info.Group1BlockCount + info.Group2BlockCount;
            var blocks = new byte[blockCount][];
            var ecBlocks = new byte[blockCount][];

            int offset = 0;
            for (int b = 0; b < info.Group1BlockCount; b++)
            {
                byte[] block = new byte[info.Group1DataCodewords];
                Buffer.BlockCopy(dataCodewords, offset, block, 0, block.Length);
                offset += block.Length;
                blocks[b] = block;
                ecBlocks[b] = ReedSolomon.Encode(block, info.EcCodewordsPerBlock);
            }
            for (int b = 0; b < info.Group2BlockCount; b++)
            {
                byte[] block = new byte[info.Group2DataCodewords];
                Buffer.BlockCopy(dataCodewords, offset, block, 0, block.Length);
                offset += block.Length;
                int idx = info.Group1BlockCount + b;
                blocks[idx] = block;
                ecBlocks[idx] = ReedSolomon.Encode(block, info.EcCodewordsPerBlock);
            }

            var result = new byte[info.TotalCodewords];
            int p = 0;
            // Data columns run to the longer block length; at version 8 the last column takes
            // bytes only from the two 39-byte blocks.
            int dataLen = Math.Max(info.Group1DataCodewords, info.Group2DataCodewords);
            for (int col = 0; col < dataLen; col++)
            {
                for (int b = 0; b < blockCount; b++)
                {
                    if (col < blocks[b].Length) result[p++] = blocks[b][col];
                }
            }
            for (int col = 0; col < info.EcCodewordsPerBlock; col++)
            {
                for (int b = 0; b < blockCount; b++)
                {
                    result[p++] = ecBlocks[b][col];
                }
            }
            return result;
        }
    }
}

/*
 * Collects bits most-significant first and packs them into bytes for the encoder's codeword
 * stream.
 */
using System;
using System.Collections.Generic;

namespace Integration.QrCode
{
    internal sealed class BitBuffer
    {
        private readonly List<bool> _bits = new List<bool>();

        public int Length
        {
            get { return _bits.Count; }
        }

        public void AppendBits(int value, int bitCount)
        {
            if (bitCount < 0 || bitCount > 31) throw new ArgumentOutOfRangeException("bitCount");
            // Bits are added from high to low, so AppendBits(5, 3) adds 1, 0, 1.
            for (int i = bitCount - 1; i >= 0; i--)
            {
                _bits.Add(((value >> i) & 1) == 1);
            }
        }

        public byte[] ToBytes()
        {
            // The byte count rounds up, so ten bits give two bytes, and the low six bits of the
            // second byte stay zero.
            byte[] result = new byte[(_bits.Count + 7) / 8];
            for (int i = 0; i < _bits.Count; i++)
            {
                if (_bits[i])
                {
                    result[i >> 3] |= (byte)(1 << (7 - (i & 7)));
                }
            }
            return result;
        }
    }
}

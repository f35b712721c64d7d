using System;

namespace DorbeVex.ToolBox
{
    /// <summary>
    /// Quick xorshift pseudo-random generator for test data (not for cryptography).
    /// </summary>
    public class FastRandom
    {
        private uint x, y, z, w;

        public FastRandom()
            : this(Environment.TickCount ^ Guid.NewGuid().GetHashCode())
        {
        }

        public FastRandom(int seed)
        {
            x = (uint) seed;
            y = 842502087;
            z = 3579807591;
            w = 273326509;
        }

        private uint NextUInt()
        {
            var t = x ^ (x << 11);
            x = y;
            y = z;
            z = w;
            return w = w ^ (w >> 19) ^ t ^ (t >> 8);
        }

        /// <summary>
        /// A value from lower (inclusive) to upper (exclusive).
        /// </summary>
        public int Next(int lower, int upper)
        {
            if (lower > upper)
                throw new ArgumentOutOfRangeException(nameof(upper));
            var range = (long) upper - lower;
            return range == 0 ? lower : (int) (lower + (long) (NextUInt() % (ulong) range));
        }

        public void NextBytes(byte[] buffer)
        {
            var i = 0;
            while (i < buffer.Length)
            {
                var value = NextUInt();
                for (var k = 0; k < 4 && i < buffer.Length; k++, i++)
                {
                    buffer[i] = (byte) value;
                    value >>= 8;
                }
            }
        }

        /// <summary>
        /// Fills the buffer four bytes at a time; a tail shorter than four bytes is filled byte-wise.
        /// </summary>
        public unsafe void NextBytesUnsafe(byte[] buffer)
        {
            fixed (byte* start = buffer)
            {
                var words = (uint*) start;
                var count = buffer.Length / 4;
                for (var i = 0; i < count; i++)
                    words[i] = NextUInt();
                for (var i = count * 4; i < buffer.Length; i++)
                    start[i] = (byte) NextUInt();
            }
        }
    }
}

namespace VALSAFEN.SharedEverywhere
{
    /// <summary>
    /// Running CRC-32 (IEEE 802.3, reflected polynomial 0xEDB88320) that can be continued chunk by
    /// chunk, or started from an earlier CRC value.
    /// </summary>
    public class CRC32
    {
        private static readonly uint[] Table = CreateTable();
        private uint crc;

        public CRC32()
            : this(0)
        {
        }

        public CRC32(uint startCrc)
        {
            crc = startCrc;
        }

        public uint CrcU32 => crc;

        public uint Current => crc;

        public int Crc32 => (int) crc;

        public string CrcStr => crc.ToString("X8");

        public string CurrentCrcAsString => CrcStr;

        /// <summary>
        /// CRC of a whole buffer as the hex string the upload positions carry.
        /// </summary>
        public static string Calc(byte[] buffer)
        {
            var crc = new CRC32();
            crc.ContinueCrc(buffer, buffer.Length);
            return crc.CrcStr;
        }

        public void ContinueCrc(byte[] buffer, int count)
        {
            ContinueCrc(buffer, 0, count);
        }

        public void ContinueCrc(byte[] buffer, int offset, int count)
        {
            var value = ~crc;
            for (var i = offset; i < offset + count; i++)
                value = Table[(value ^ buffer[i]) & 0xFF] ^ (value >> 8);
            crc = ~value;
        }

        private static uint[] CreateTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                var c = n;
                for (var k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                table[n] = c;
            }
            return table;
        }
    }
}

/*
 * Builds exponent and logarithm tables for GF(256) once, so a multiplication becomes two lookups
 * and an addition.
 */
namespace Integration.QrCode
{
    internal static class GaloisField256
    {
        public static readonly byte[] Exp = new byte[512];
        public static readonly byte[] Log = new byte[256];

        static GaloisField256()
        {
            int x = 1;
            for (int i = 0; i < 255; i++)
            {
                Exp[i] = (byte)x;
                Log[x] = (byte)i;
                x <<= 1;
                // When doubling carries past 8 bits, XOR with 0x11D clears bit 8 and reduces the
                // value.
                if ((x & 0x100) != 0)
                {
                    x ^= 0x11D;
                }
            }
            // Exp is doubled so that Log[a] + Log[b], which is at most 508, needs no modulo.
            for (int i = 255; i < 512; i++)
            {
                Exp[i] = Exp[i - 255];
            }
        }

        public static byte Mul(byte a, byte b)
        {
            if (a == 0 || b == 0) return 0;
            return Exp[Log[a] + Log[b]];
        }
    }
}

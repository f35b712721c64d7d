/*
 * Produces the error-correction bytes for one data block: it builds a generator polynomial,
 * divides the block by it and returns the remainder.
 */
namespace Integration.QrCode
{
    internal static class ReedSolomon
    {
        public static byte[] BuildGenerator(int degree)
        {
            // Coefficients run from the highest degree and g[0] stays 1. Each step multiplies by
            // (x + Exp[i]), so degree 1 gives {1, 1}.
            byte[] g = new byte[] { 1 };
            for (int i = 0; i < degree; i++)
            {
                byte[] next = new byte[g.Length + 1];
                for (int k = 0; k < g.Length; k++)
                {
                    next[k] ^= GaloisField256.Mul(g[k], 1);
                    next[k + 1] ^= GaloisField256.Mul(g[k], GaloisField256.Exp[i]);
                }
                g = next;
            }
            return g;
        }

        public static byte[] Encode(byte[] data, int ecLength)
        {
            byte[] gen = BuildGenerator(ecLength);
            byte[] ec = new byte[ecLength];
            for (int i = 0; i < data.Length; i++)
            {
                // Shift-register division in which ec holds the running remainder; ecLength must
                // be at least 1.
                int factor = data[i] ^ ec[0];
                for (int j = 0; j < ecLength - 1; j++)
                {
                    ec[j] = (byte)(ec[j + 1] ^ GaloisField256.Mul((byte)factor, gen[j + 1]));
                }
                ec[ecLength - 1] = GaloisField256.Mul((byte)factor, gen[ecLength]);
            }
            return ec;
        }
    }
}

/*
 * Computes the BCH-protected words that QrMatrixBuilder writes into the symbol. One is a 15-bit
 * format word built from the error-correction level and the mask; the other is an 18-bit version
 * word.
 */
namespace Integration.QrCode
{
    internal static class Bch
    {
        private const int FormatGenerator = 0x537;
        private const int FormatMask = 0x5412;

        private const int VersionGenerator = 0x1F25;

        public static int FormatInfo(QrEcLevel level, int mask)
        {
            // For level M and mask 0 the data is 0, so the remainder is 0 and the result is just
            // FormatMask, 0x5412.
            int data = (((int)level) << 3) | (mask & 0x7);
            int rem = data;
            for (int i = 0; i < 10; i++)
            {
                rem = (rem << 1) ^ (((rem >> 9) & 1) * FormatGenerator);
            }
            return (((data << 10) | (rem & 0x3FF)) ^ FormatMask) & 0x7FFF;
        }

        public static int VersionInfo(int version)
        {
            int rem = version;
            for (int i = 0; i < 12; i++)
            {
                rem = (rem << 1) ^ (((rem >> 11) & 1) * VersionGenerator);
            }
            return ((version << 12) | (rem & 0xFFF)) & 0x3FFFF;
        }
    }
}

using System;

namespace VALSAFEN.SharedEverywhere
{
    /// <summary>Hex form of hash bytes, as the other hash helpers of the product write it (uppercase, no dashes).</summary>
    public static class HashHelper
    {
        public static string ByteArrayToHex(byte[] bytes)
        {
            if (bytes == null) throw new ArgumentNullException(nameof(bytes));
            return BitConverter.ToString(bytes).Replace("-", "");
        }
    }
}

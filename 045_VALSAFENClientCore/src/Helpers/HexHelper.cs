using System;
using VALSAFEN.SharedEverywhere;

namespace VALSAFEN.Client.Core.Helpers
{
    /// <summary>Hex text of hash, salt and key bytes, and back.</summary>
    public static class HexHelper
    {
        public static string ToHex(this byte[] bytes) => HashHelper.ByteArrayToHex(bytes);

        public static byte[] FromHex(string hex)
        {
            if (hex == null) throw new ArgumentNullException(nameof(hex));
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return bytes;
        }
    }
}

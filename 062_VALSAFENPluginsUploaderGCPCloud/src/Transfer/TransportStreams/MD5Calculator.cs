using System;
using System.Text;

namespace VALSAFEN.SharedEverywhere
{
    /// <summary>
    /// Running MD5 that can be continued chunk by chunk, copied before a chunk is sent and checked
    /// against the MD5 the storage reports (as CRC32 is for the CRC). Written from the callers in
    /// GcpTransportStreamResumable over the shared MD5Algorithm.
    /// </summary>
    public class MD5Calculator
    {
        private readonly MD5Algorithm _md5;

        public MD5Calculator()
            : this(new MD5Algorithm())
        {
        }

        private MD5Calculator(MD5Algorithm md5)
        {
            _md5 = md5;
        }

        public MD5Calculator Clone()
        {
            return new MD5Calculator(_md5.Clone());
        }

        public void ContinueHash(byte[] buffer, int offset, int count)
        {
            _md5.TransformBlock(buffer, offset, count, null, 0);
        }

        /// <summary>
        /// True when the hex MD5 the storage reports equals the MD5 of the data so far.
        /// </summary>
        public bool ValidateHash(string hexHash)
        {
            return string.Equals(ToHex(_md5.GetCurrentHash(), false), hexHash, StringComparison.OrdinalIgnoreCase);
        }

        public static string ToHex(byte[] bytes, bool upperCase)
        {
            var result = new StringBuilder(bytes.Length * 2);
            foreach (var b in bytes)
            {
                result.Append(b.ToString(upperCase ? "X2" : "x2"));
            }
            return result.ToString();
        }
    }
}

/*
 * An immutable pair of a length and a CRC32 string. Null is a sentinel with length -1 and an empty
 * checksum.
 */
namespace VALSAFEN.Client.Core.Upload
{
    public struct Position
    {
        public string crc32 { get; }

        public long length { get; }

        public Position(long length, string crc32)
        {
            this.crc32 = crc32;
            this.length = length;
        }

        private static readonly Position nullPosition = new Position(-1, string.Empty);
        public static Position Null => nullPosition;

        public override string ToString()
        {
            return $"{length} (crc32={crc32})";
        }
    }
}

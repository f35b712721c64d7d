/*
 * Immutable value pairing a length with a CRC32 string; Null holds length -1 and an empty CRC, and
 * ToString gives e.g. 42 (crc32=ab12).
 */
namespace VALSAFEN.Client.Core.Engines
{
    public struct Position
    {
        private static readonly Position nullPosition = new Position(-1L, string.Empty);

        public Position(long length, string crc32)
        {
            this.crc32 = crc32;
            this.length = length;
        }

        public override string ToString()
        {
            return $"{length} (crc32={crc32})";
        }

        public string crc32 { get; }

        public long length { get; }

        public static Position Null { get { return nullPosition; } }
    }
}

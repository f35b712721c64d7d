namespace VALSAFEN.SharedEverywhere
{
    /// <summary>Units of the smart scanner's size bounds; the settings name them by member name.</summary>
    public enum SizeUnit
    {
        Bytes,
        KB,
        MB,
        GB,
        TB,
        PB
    }

    /// <summary>A size bound as the settings and the scan-settings table keep it: a number and its unit.</summary>
    public class FileSize
    {
        public FileSize(ulong size, SizeUnit unit)
        {
            Size = size;
            Unit = unit;
        }

        public ulong Size { get; }

        public SizeUnit Unit { get; }

        /// <summary>
        /// The size in bytes; each unit is 1024 of the one before it (1 KB is 1024 bytes).
        /// </summary>
        public ulong ToBytes()
        {
            return Size << (10 * (int)Unit);
        }
    }
}

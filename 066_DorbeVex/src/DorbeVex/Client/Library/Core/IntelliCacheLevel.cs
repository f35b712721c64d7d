namespace DorbeVex.Client.Library.Core
{
    /// <summary>
    /// Represent unit of measure of cache.
    /// </summary>
    public enum IntelliCacheLevel : byte
    {
        /// <summary>
        /// One cache unit is whole file. The logic for this mode is simple. If file changes, then it loaded.
        /// </summary>
        EntireFile = 0x00,
        /// <summary>
        /// One cache unit is 512 bytes here. Here the most part of "file will not be changed" is binary. Much of the basis of many applications. This option is only for them.
        /// </summary>
        BinaryCompression = 0x01,
        /// <summary>
        /// File is treated as text and binary parts here for this option.
        /// </summary>
        IntelliCache = 0x02
    }
}

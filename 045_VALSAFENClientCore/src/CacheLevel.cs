namespace VALSAFEN.Client.Core
{
    /// <summary>
    /// Stored as a byte; Intelligent is 0, so it is the default value.
    /// </summary>
    public enum CacheLevel : byte
    {
        /// <summary>
        /// Cache VSS files
        /// </summary>
        Intelligent = 0,

        /// <summary>
        /// Cache all files
        /// </summary>
        Always = 1,

        /// <summary>
        /// Cache no files
        /// </summary>
        Never = 2,
    }
}

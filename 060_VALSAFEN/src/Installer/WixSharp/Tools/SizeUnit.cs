namespace VALSAFEN.Installer.WixSharp.Tools
{
    /// <summary>
    /// SizeUnit enumerator.
    /// </summary>
    public enum SizeUnit : byte
    {
        /// <summary>
        /// Size in Bytes
        /// </summary>
        Bytes,

        /// <summary>
        /// Size in KB
        /// </summary>
        KB,

        /// <summary>
        /// Size in MB
        /// </summary>
        MB,

        /// <summary>
        /// Size in GB
        /// </summary>
        GB,

        /// <summary>
        /// Size in TB
        /// </summary>
        TB,

        /// <summary>
        /// Size in PB
        /// </summary>
        PB
    }
}

namespace VALSAFEN.Client.Core
{
    /// <summary>
    /// AES cypher modes
    /// </summary>
    public enum AESCipherMode
    {
        // ReSharper disable InconsistentNaming
        /// <summary>
        /// ECB mode with 128 HMAC bits
        /// </summary>
        ECB_128 = 0,

        /// <summary>
        /// ECB mode with 256 HMAC bits
        /// </summary>
        ECB_256 = 1,

        /// <summary>
        /// CBC mode with 256 HMAC bits
        /// </summary>
        CBC_256 = 2
        // ReSharper restore InconsistentNaming
    }
}

namespace VALSAFEN.Client.Core.Recovery
{
    /// <summary>
    /// Download URL of one stored part of a file version and the AES mode it was encrypted with.
    /// </summary>
    public class RecoveryAdditionalInfo
    {
        public RecoveryAdditionalInfo(string url, AESCipherMode mode)
        {
            Url = url;
            Mode = mode;
        }

        public string Url { get; private set; }

        public AESCipherMode Mode { get; private set; }
    }
}

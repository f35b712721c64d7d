namespace DorbeVex.Client.Library.AppServices
{
    /// <summary>
    /// Encrypts and decrypts strings for the application (CryptoService; the builds encrypt the
    /// account password through it).
    /// </summary>
    public interface ICryptoService
    {
        string EncryptString(string value);

        string DecryptString(string value);
    }
}

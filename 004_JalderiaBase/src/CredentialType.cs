namespace Jalderia.Base
{
  public enum CredentialType : long
  {
    Unknown,
    System,
    Ads,
    Smtp,
    Esx,
    Ftp,
    Sftp,
    AmazonS3Proxy,
    AmazonS3,
    Network,
    EncryptionPassPhrase,
    VMwareGuestOS,
    Gdi,
    Jalderia,
    /// <summary>
    /// Skips 14: Jalderia is 13, this is 15, EsxRoot 16.
    /// </summary>
    HyperVGuestOS = 15,
    EsxRoot,
  }
}

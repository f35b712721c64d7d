using System;

namespace Jalderia.Common.Security
{
    /// <summary>
    /// What a stored credential is for: the kinds of Jalderia.Base.CredentialType with the same
    /// values (the SDK converts between the two), and the storage encryption pass phrase under
    /// the SDK's name.
    /// </summary>
    [Serializable]
    public enum JalderiaCredentialType : long
    {
        Unknown = (long)global::Jalderia.Base.CredentialType.Unknown,
        System = (long)global::Jalderia.Base.CredentialType.System,
        Ads = (long)global::Jalderia.Base.CredentialType.Ads,
        Smtp = (long)global::Jalderia.Base.CredentialType.Smtp,
        Esx = (long)global::Jalderia.Base.CredentialType.Esx,
        Ftp = (long)global::Jalderia.Base.CredentialType.Ftp,
        Sftp = (long)global::Jalderia.Base.CredentialType.Sftp,
        AmazonS3Proxy = (long)global::Jalderia.Base.CredentialType.AmazonS3Proxy,
        AmazonS3 = (long)global::Jalderia.Base.CredentialType.AmazonS3,
        Network = (long)global::Jalderia.Base.CredentialType.Network,
        EncryptionPassPhrase = (long)global::Jalderia.Base.CredentialType.EncryptionPassPhrase,
        VMwareGuestOS = (long)global::Jalderia.Base.CredentialType.VMwareGuestOS,
        Gdi = (long)global::Jalderia.Base.CredentialType.Gdi,
        Jalderia = (long)global::Jalderia.Base.CredentialType.Jalderia,
        HyperVGuestOS = (long)global::Jalderia.Base.CredentialType.HyperVGuestOS,
        EsxRoot = (long)global::Jalderia.Base.CredentialType.EsxRoot,
        StorageEncryption = EncryptionPassPhrase,
    }

    /// <summary>
    /// Keys of JalderiaCredential.properties.
    /// </summary>
    [Serializable]
    public enum JalderiaCredentialProperties
    {
    }
}

/*
 * A disposable algorithm yields encryptor and decryptor transforms; the factory builds one from a
 * string key for AES-128 or AES-256.
 */
using System;
using System.Security.Cryptography;

namespace DorbeVex.Client.Library.AppServices
{
    public interface ICryptoAlgorithm : IDisposable
    {
        ICryptoTransform CreateEncryptor();
        ICryptoTransform CreateDecryptor();
    }

    public interface ICryptoAlgorithmFactory
    {
        ICryptoAlgorithm NewAes128(string key);
        ICryptoAlgorithm NewAes256(string key);
    }
}

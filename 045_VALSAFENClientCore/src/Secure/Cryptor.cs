/*
 * Builds AES or Rijndael encrypt and decrypt transforms from a SecureString secret. Three private
 * subclasses each turn the secret into a key in their own way. Callers get an instance only
 * through the static factories, then call GetEncryptor or GetDecryptor. Those two forward to the
 * subclass override with Write or Read mode. The only per-instance state is CryptorUltraMax's flag
 * that picks the algorithm and block size.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Security.Cryptography;

// ReSharper disable InconsistentNaming

namespace VALSAFEN.Client.Core.Secure
{
  public abstract class Cryptor
  {
    #region Derived types

    private class CryptorAes128 : Cryptor
    {
      protected override ICryptoTransform GetCryptoStreamMode(SecureString secret, CryptoStreamMode mode)
      {
        byte[] hashBytes;

        using (HashAlgorithm hash = GetHashAlgorithm())
        {
          // The key comes from the SHA-256 of the secret's ASCII bytes, so the same secret always
          // yields the same key.
          hashBytes = hash.ComputeHash(System.Text.Encoding.ASCII.GetBytes(secret.ToInsecureString()));
        }

        byte[] key = new byte[16];

        // SHA-256 gives 32 bytes, and only the first 16 are kept to fit the 128-bit key size set
        // below.
        Array.Copy(hashBytes, key, 16);

        using (SymmetricAlgorithm crypto = GetCryptoAlgorithm())
        {
          crypto.Mode = CipherMode.ECB;
          crypto.Padding = PaddingMode.ISO10126;
          crypto.KeySize = 128;
          crypto.Key = key;

          // Read maps to a decryptor and Write to an encryptor; any other enum value throws.
          switch (mode)
          {
            case CryptoStreamMode.Read:
              return crypto.CreateDecryptor();
            case CryptoStreamMode.Write:
              return crypto.CreateEncryptor();
            default:
              throw new NotImplementedException("unknown mode");
          }
        }
      }
    }

    private class CryptorAes256 : Cryptor
    {
      protected override ICryptoTransform GetCryptoStreamMode(SecureString secret, CryptoStreamMode mode)
      {
        // The hash input is the secret's UTF-16 bytes followed by the ASCII digits of its length,
        // reversed. For example, a 12-character secret appends the bytes for "2" then "1".
        byte[] passwordBytes = System.Text.Encoding.Unicode.GetBytes(secret.ToInsecureString());

        byte[] invertedSaltBytes = Enumerable.Reverse(System.Text.Encoding.ASCII.GetBytes(secret.Length.ToString(CultureInfo.InvariantCulture))).ToArray();

        byte[] combineBytes = new byte[passwordBytes.Length + invertedSaltBytes.Length];

        Array.Copy(passwordBytes, 0, combineBytes, 0, passwordBytes.Length);
        Array.Copy(invertedSaltBytes, 0, combineBytes, passwordBytes.Length, invertedSaltBytes.Length);

        byte[] hashBytes;

        using (HashAlgorithm hash = GetHashAlgorithm())
        {
          hashBytes = hash.ComputeHash(combineBytes);
        }

        using (SymmetricAlgorithm crypto = GetCryptoAlgorithm())
        {
          crypto.Mode = CipherMode.ECB;
          crypto.Padding = PaddingMode.ISO10126;
          crypto.KeySize = 256;
          // All 32 SHA-256 bytes are used as the key, matching the 256-bit key size.
          crypto.Key = hashBytes;

          switch (mode)
          {
            case CryptoStreamMode.Read:
              return crypto.CreateDecryptor();
            case CryptoStreamMode.Write:
              return crypto.CreateEncryptor();
            default:
              throw new NotImplementedException("unknown mode");
          }
        }
      }
    }

    private class CryptorUltraMax : Cryptor
    {
      private readonly bool isNotFips;

      public CryptorUltraMax(bool isNotFips)
      {
        this.isNotFips = isNotFips;
      }

      protected override ICryptoTransform GetCryptoStreamMode(SecureString secret, CryptoStreamMode mode)
      {
        // When isNotFips is true, Rijndael is used with a 256-bit block; otherwise AES is used,
        // which here takes a 128-bit block.
        using (SymmetricAlgorithm crypto = isNotFips ? GetNonFIPSCryptoAlgorithm() : GetCryptoAlgorithm())
        {
          crypto.BlockSize = isNotFips ? 256 : 128;
          crypto.KeySize = 256;
          crypto.Padding = PaddingMode.PKCS7;
          crypto.Mode = CipherMode.CBC;

          // The salt from Salt.New(string) depends only on the secret, so the same secret always
          // yields the same key and IV. An empty secret makes Salt.New throw.
          using (Rfc2898DeriveBytes pwd = new Rfc2898DeriveBytes(secret.ToInsecureString(), Salt.New(secret.ToInsecureString()), 1234))
          {
            // Key and IV are read in sequence from one PBKDF2 stream: first 32 key bytes, then 32
            // or 16 IV bytes. Swapping these calls or changing the iteration count would change
            // both values, and earlier ciphertext would no longer decrypt.
            crypto.Key = pwd.GetBytes(crypto.KeySize / 8);
            crypto.IV = pwd.GetBytes(crypto.BlockSize / 8);
          }

          switch (mode)
          {
            case CryptoStreamMode.Read:
              return crypto.CreateDecryptor(crypto.Key, crypto.IV);
            case CryptoStreamMode.Write:
              return crypto.CreateEncryptor(crypto.Key, crypto.IV);
            default:
              throw new NotImplementedException("unknown mode");
          }
        }
      }
    }

    #endregion Derived types

    protected abstract ICryptoTransform GetCryptoStreamMode(SecureString secret, CryptoStreamMode mode);

    public ICryptoTransform GetEncryptor(SecureString secret)
    {
      return GetCryptoStreamMode(secret, CryptoStreamMode.Write);
    }

    public ICryptoTransform GetDecryptor(SecureString secret)
    {
      return GetCryptoStreamMode(secret, CryptoStreamMode.Read);
    }

    public static Cryptor NewAes128()
    {
      return new CryptorAes128();
    }

    public static Cryptor NewAes256()
    {
      return new CryptorAes256();
    }

    /// <summary>
    /// The default of false selects the AES path.
    /// </summary>
    public static Cryptor NewUltrasafeMax(bool isNotFips = false)
    {
      return new CryptorUltraMax(isNotFips);
    }

    /// <summary>
    /// Falls back to SHA256.Create when the crypto-service-provider class is not supported on the
    /// platform.
    /// </summary>
    private HashAlgorithm GetHashAlgorithm()
    {
      try
      {
        return new SHA256CryptoServiceProvider();
      }
      catch (PlatformNotSupportedException)
      {
        return SHA256.Create();
      }
    }

    private SymmetricAlgorithm GetCryptoAlgorithm()
    {
      return new AesCryptoServiceProvider();
    }

    private SymmetricAlgorithm GetNonFIPSCryptoAlgorithm()
    {
      return new RijndaelManaged();
    }
  }
}

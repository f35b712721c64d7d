using System;
using System.Security.Cryptography;
using System.Text;

namespace DorbeVex.Client.Library
{
  /// <summary>
  /// Contains methods to secure string data using DPAPI and a mandatory additional entropy.
  /// </summary>
  internal class StringProtection
  {
    /// <summary>
    /// Fixed entropy used whenever none is passed. Data protected with it can only be unprotected
    /// with the same bytes, so changing it makes text protected earlier unreadable.
    /// </summary>
    private static readonly byte[] _defaultAdditionalEntropy = Convert.FromBase64String("UExBQ0VIT0xERVI=");

    private DataProtectionScope _scope;

    public StringProtection(DataProtectionScope scope)
    {
      Scope = scope;
    }

    public DataProtectionScope Scope
    {
      get { return _scope; }
      set { _scope = value; }
    }

    /// <summary>
    /// Encrypts a string using the <see cref="ProtectedData.Protect(byte[], byte[], DataProtectionScope)"/> method.
    /// </summary>
    /// <param name="plainText">The plain text to be encrypted.</param>
    /// <param name="optionalEntropy">Optional secret entropy used for decryption. If not specified, a byte array with default entropy is used.</param>
    public string Protect(string plainText, string optionalEntropy = null)
    {
      // Text for which IsNullOrEmpty holds is protected as zero bytes, so Unprotect later returns
      // an empty string for it, not null.
      var plainData = plainText.IsNullOrEmpty() ? Array.Empty<byte>() : Encoding.UTF8.GetBytes(plainText);
      // An empty entropy string counts as not given and falls back to the default. Unprotect
      // applies the same rule, so both sides pick the same bytes.
      var additionalEntropy = string.IsNullOrEmpty(optionalEntropy) ? _defaultAdditionalEntropy : Encoding.UTF8.GetBytes(optionalEntropy);

      try
      {
        var encryptedData = ProtectedData.Protect(plainData, additionalEntropy, Scope);

        return Convert.ToBase64String(encryptedData);
      }
      catch (Exception ex)
      {
        // Every failure is rethrown as CryptographicException, so callers catch a single type.
        throw new CryptographicException("Encrypting the passed string using the Data Protection API failed.", ex);
      }
    }

    /// <summary>
    /// Decrypts a encrypted string using the <see cref="ProtectedData.Unprotect(byte[], byte[], DataProtectionScope)"/> method. 
    /// </summary>
    /// <param name="cipherText">The encrypted text to be decrypted.</param>
    /// <param name="optionalEntropy">Secret entropy that was used for encryption. If not specified, a byte array with default entropy is used.</param>
    public string Unprotect(string cipherText, string optionalEntropy = null)
    {
      // Null, empty or whitespace input yields null instead of an exception.
      if (string.IsNullOrWhiteSpace(cipherText))
      {
        return null;
      }

      // Invalid Base64 throws FormatException here, outside the try, so it is not wrapped.
      var encryptedData = Convert.FromBase64String(cipherText);
      var additionalEntropy = string.IsNullOrEmpty(optionalEntropy) ? _defaultAdditionalEntropy : Encoding.UTF8.GetBytes(optionalEntropy);

      try
      {
        // Scope and entropy must equal those used by Protect. With CurrentUser scope, the same
        // Windows user is also required.
        var decryptedData = ProtectedData.Unprotect(encryptedData, additionalEntropy, Scope);

        return Encoding.UTF8.GetString(decryptedData);
      }
      catch (Exception ex)
      {
        throw new CryptographicException("Decrypting the passed string using the Data Protection API failed.", ex);
      }
    }
  }
}

/*
 * Hashes and checks passwords with PBKDF2 (100000 iterations) and stores the result as one hex
 * string. The string is 32 hex characters of the 16-byte salt followed by 40 hex characters of the
 * 20-byte hash. Verify splits that string apart and recomputes the hash with the stored salt.
 */
using System;
using System.Security.Cryptography;
using VALSAFEN.Client.Core.Helpers;

namespace VALSAFEN.Client.Core.Secure
{
  public static class PasswordHash
  {
    /// <summary>
    /// saltLength counts hex characters, two per salt byte.
    /// </summary>
    const int saltSize = 16, saltLength = saltSize*2, hashSize = 20, iterations = 100000;

    public static string CreateHash(string password)
    {
      // --- Create a salt for the password and add it to the beginning of the hash
      return CreateHash(password, Salt.New(saltSize));
    }

    // --- Create hash using the password and salt
    public static string CreateHash(string password, byte[] salt)
    {
      if (password == null)
        throw new ArgumentNullException("password");
      if (salt == null)
        throw new ArgumentNullException("salt");

      byte[] fixedSalt = new byte[saltSize];
      // The salt is cut or zero-padded to 16 bytes; an 8-byte salt leaves its last 8 bytes zero.
      Buffer.BlockCopy(salt, 0, fixedSalt, 0, salt.Length > saltSize ? saltSize : salt.Length);

      byte[] hash;

      using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(password, fixedSalt, iterations))
        hash = pbkdf2.GetBytes(hashSize);

      return HexHelper.ToHex(fixedSalt) + HexHelper.ToHex(hash);
    }

    // --- Verify a password
    public static bool Verify(string password, string hash)
    {
      if (password == null)
        throw new ArgumentNullException("password");
      if (hash == null)
        throw new ArgumentNullException("hash");

      // The string must hold more than the 32-character salt prefix.
      if (hash.Length <= saltLength)
        return false;

      var salt = HexHelper.FromHex(hash.Substring(0, saltLength));
      // Everything after the salt is treated as the hash, whatever its length, and that many bytes
      // are derived for the comparison.
      var realHash = HexHelper.FromHex(hash.Substring(saltLength));

      using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(password, salt, iterations))
        return XorEquals(realHash, pbkdf2.GetBytes(realHash.Length));
    }

    // Used to safely compare hash
    static bool XorEquals(byte[] first, byte[] second)
    {
      // Xor is better that == comparassion: http://stackoverflow.com/a/7117400
      uint diff = (uint)first.Length ^ (uint)second.Length;
      // The loop never stops early. diff starts as the XOR of the two lengths, so it is zero only
      // when the lengths match and every byte pair is equal.
      for (int i = 0; i < first.Length && i < second.Length; i++) diff |= (uint)(first[i] ^ second[i]);

      return diff == 0;
    }
  }
}

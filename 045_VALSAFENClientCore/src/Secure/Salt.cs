using VALSAFEN.SharedEverywhere;
using System;
using System.Security.Cryptography;
using System.Text;

namespace VALSAFEN.Client.Core.Secure
{
  public static class Salt
  {
    /// <summary>
    /// Creates new static salt (memoryless function - salt always same for the same input) with <usecase>MD5Algorithm</usecase>
    /// </summary>
    /// <returns>salt computed with MD5Algorithm</returns>
    public static byte[] New(string input)
    {
      // Null or empty input throws, so every salt comes from at least one character.
      if (string.IsNullOrEmpty(input)) throw new ArgumentNullException("input");

      var md5 = new MD5Algorithm();
      // The length is taken before trimming. For example, " ab " becomes "AB4", reversed to "4BA".
      var charArray = (input.Trim().ToUpperInvariant() + input.Length.ToString()).ToCharArray();
      Array.Reverse(charArray);

      return md5.ComputeHash(Encoding.UTF8.GetBytes(charArray));
    }

    /// <summary>
    /// Each call returns fresh random bytes, unlike New(string).
    /// </summary>
    public static byte[] New(int size = 16)
    {
      if (size <= 0) throw new ArgumentException("size cannot be negative or equals 0");

      var buffer = new byte[size];

      using (var random = new RNGCryptoServiceProvider())
        random.GetBytes(buffer);

      return buffer;
    }
  }
}

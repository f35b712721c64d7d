/*
 * Extension method that hashes a string with MD5 and returns the digest as an uppercase hex
 * string.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace VALSAFEN.Contracts.Pelnotia
{
    public static class MD5HashHelper
    {
        public static String ComputeMD5(this String s)
        {
            // Null, empty or whitespace-only input returns null instead of a hash.
            if (String.IsNullOrWhiteSpace(s)) { return null; }
            using (var md5 = new MD5CryptoServiceProvider())
            {
                // ASCII encoding turns every non-ASCII character into '?', so "é" and "?" produce
                // the same hash.
                var data = Encoding.ASCII.GetBytes(s);
                // BitConverter yields dash-separated byte pairs; removing the dashes leaves 32 hex
                // characters.
                return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "");
            }
        }
    }
}

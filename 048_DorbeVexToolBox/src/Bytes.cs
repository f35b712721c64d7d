/*
 * Byte-array helpers: slicing from the front or back, concatenation, arrays of random content from
 * a shared FastRandom, and a CRC32 string of a whole buffer. The slicing and concatenation helpers
 * are extension methods and always return new arrays, leaving their inputs unchanged.
 */
using System;
using VALSAFEN.SharedEverywhere;

namespace DorbeVex.ToolBox
{
    public static class Bytes
    {
        private static readonly FastRandom random = new FastRandom();

        /// <summary>
        /// index is the offset where copying starts. Array.Copy throws if index plus count runs
        /// past the end.
        /// </summary>
        public static byte[] FromHead(this byte[] array, int count, int index = 0)
        {
            var newArray = new byte[count];
            Array.Copy(array, index, newArray, 0, count);
            return newArray;
        }

        public static byte[] FromTail(this byte[] array, int count)
        {
            var newArray = new byte[count];
            // Takes the last count bytes. For a 10-byte array and count 3, copying starts at
            // offset 7.
            Array.Copy(array, array.Length - count, newArray, 0, count);
            return newArray;
        }

        public static byte[] Combine(this byte[] array, byte[] arrayToAppend)
        {
            var newArray = new byte[array.Length + arrayToAppend.Length];
            Array.Copy(array, 0, newArray, 0, array.Length);
            Array.Copy(arrayToAppend, 0, newArray, array.Length, arrayToAppend.Length);
            return newArray;
        }

        public static byte[] New(long count)
        {
            var array = new byte[count];
            random.NextBytes(array);
            return array;
        }

        public static byte[] New()
        {
            // The length is picked at random, with a lower bound of 1 and an upper argument of
            // 4096.
            var array = new byte[random.Next(1, 4096)];
            random.NextBytes(array);
            return array;
        }

        public static string CRC(byte[] buffer)
        {
            var crc = new CRC32();
            // The whole buffer is fed in one pass, and the result is the string form produced by
            // CRC32.
            crc.ContinueCrc(buffer, buffer.Length);
            return crc.CurrentCrcAsString;
        }
    }
}

/*
 * Static helpers that produce random test values: a time shifted by a random number of minutes, an
 * int in a range, a hex string and random byte arrays. All of them draw on one shared FastRandom.
 */
using System;

namespace DorbeVex.ToolBox
{
    public static class Any
    {
        private static readonly FastRandom random = new FastRandom();

        public static DateTime LocalTime() => UtcTime().ToLocalTime();

        public static DateTime UtcTime()
        {
            var rnd = random.Next(1, 10000);
            // An odd draw moves the time back and an even one moves it forward, so 7 gives seven
            // minutes earlier and 8 gives eight minutes later.
            return DateTime.UtcNow.AddMinutes(rnd % 2 == 1 ? -rnd : rnd);
        }

        public static int Int32(int lower = 0, int upper = 16000) => random.Next(lower, upper);

        public static string String(int len = 6)
        {
            var array = new byte[len];
            random.NextBytes(array);
            // Each byte becomes two hex digits once the dashes are removed, so the default length
            // of 6 gives a 12-character string.
            return BitConverter.ToString(array).Replace("-", "");
        }

        public static byte[] Bytes() => ToolBox.Bytes.New();
        public static byte[] Bytes(int count) => ToolBox.Bytes.New(count);
    }
}

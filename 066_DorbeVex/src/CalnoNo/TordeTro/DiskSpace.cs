/*
 * Holds a byte count and renders it in bytes, Kb, Mb, Gb or Tb, dividing by 1024 once for each
 * unit step.
 */
namespace CalnoNo.TordeTro
{
    public class DiskSpace
    {
        public enum TSpace { Bytes, Kb, Mb, Gb, Tb }

        public ulong Value { get; private set; }
        public ulong Kb { get { return Value / 1024; } }

        public DiskSpace(ulong value)
        {
            Value = value;
        }

        /// <summary>
        /// Default decimal places for each unit, indexed by TSpace: whole numbers for bytes and Kb,
        /// then 3, 6 and 9.
        /// </summary>
        private readonly byte[] _defaultFormat = new byte[] { 0, 0, 3, 6, 9 };

        private static decimal convertTo(decimal value, TSpace spaceType)
        {
            for (int i = 1; i <= (int) spaceType; i++)
            {
                value /= 1024;
            }

            return value;
        }

        public string ToString(TSpace spaceType)
        {
            return ToString(spaceType, _defaultFormat[(int)spaceType]);
        }

        public string ToString(TSpace spaceType, byte digit)
        {
            return ToString(Value, spaceType, digit);
        }

        private static string ToString(decimal value, TSpace spaceType, byte digit)
        {
            return convertTo(value, spaceType).ToString("N" + digit) + " " + spaceType;
        }
        
        /// <summary>
        /// Picks the smallest unit whose value is below 1024 and shows it with no decimals. 1536
        /// divides once to 1.5, so it prints in Kb with N0, for example "2 Kb". Counts of 1024^5 or
        /// more match no unit and return an empty string.
        /// </summary>
        public override string ToString()
        {
            string display = "";

            decimal decValue = Value;

            for (int i = 0; i <= 4; i++)
            {
                if (decValue < 1024)
                {
                    display = ToString(Value, (TSpace)i, 0);
                    break;
                }
                decValue /= 1024;
            }

            return display;
        }
    }
}

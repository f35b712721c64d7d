namespace VALSAFEN.Client.Core.Engine
{
    /// <summary>
    /// Progress as a value out of a total (files of a pack, or bytes of a large file).
    /// </summary>
    public class Percentage
    {
        public Percentage(long value, long total)
        {
            Value = value;
            Total = total;
        }

        public long Value { get; }

        public long Total { get; }

        public static Percentage From(long value, long total)
        {
            return new Percentage(value, total);
        }
    }
}

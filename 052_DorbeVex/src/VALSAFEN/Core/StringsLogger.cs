namespace VALSAFEN.Core
{
    /// <summary>
    ///   The logger's message texts (DoubleExtensions names its argument errors after these keys).
    /// </summary>
    public static class StringsLogger
    {
        /// <summary>
        ///   Looks up a localized string similar to The number of bytes cannot be negative.
        /// </summary>
        public static string TheNumberOfBytesCannotBeNegative
        {
            get { return "The number of bytes cannot be negative"; }
        }
    }
}

namespace Operations
{
    /// <summary>
    /// Values that operations and their statistics share.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Joins a logger name and an operation name into one full name ("Logger.Operation").
        /// </summary>
        public const string MemberDelimiter = ".";
    }
}

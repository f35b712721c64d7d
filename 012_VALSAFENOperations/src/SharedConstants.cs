namespace Operations
{
    /// <summary>
    /// Names shared by the parts of the process.
    /// </summary>
    public static class SharedConstants
    {
        /// <summary>
        /// The log that the TeamCity message formatter writes operations to.
        /// </summary>
        public const string OperationTeamCityLogName = "TeamCity";
    }
}

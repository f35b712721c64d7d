namespace System
{
    // ReSharper disable once InconsistentNaming
    public static class Design
    {
        /// <summary>
        /// This defaults to true for every caller in this process that reads Design.Mode.
        /// </summary>
        public static bool Mode
        {
            get; set;
        } = true;
    }
}

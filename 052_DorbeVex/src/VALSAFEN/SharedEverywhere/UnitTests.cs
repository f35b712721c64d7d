namespace VALSAFEN.SharedEverywhere
{
    /// <summary>Set by tests: settings then live beside the test assembly and are not read from the user's files.</summary>
    public static class UnitTests
    {
        public static bool Mode { get; set; }
    }
}

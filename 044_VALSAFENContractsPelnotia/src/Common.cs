namespace VALSAFEN.Contracts.Pelnotia
{
    /// <summary>
    /// The wire namespace of the UserAccount data contracts, the namespace of IClientService that
    /// carries them.
    /// </summary>
    public static class Common
    {
        public const string NamespaceUri = "dorbevex.com";
    }
}

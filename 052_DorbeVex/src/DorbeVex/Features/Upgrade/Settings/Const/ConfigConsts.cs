namespace VALSAFEN.Client.Core.Settings.Const
{
    /// <summary>
    /// appSettings keys of the installed client's configuration file.
    /// </summary>
    internal static class ConfigConsts
    {
        public const string ProductName = "ProductName";
    }
}

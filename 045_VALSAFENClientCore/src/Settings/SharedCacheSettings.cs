namespace VALSAFEN.Client.Core.Settings
{
    /// <summary>
    /// Where uploaded packages are also kept as a local shared cache: finished copies go under
    /// CachePath, copies being written under TempPath; CreatePath lets the folders be created.
    /// </summary>
    public class SharedCacheSettings
    {
        public bool Enabled { get; set; }

        public bool CreatePath { get; set; }

        public string CachePath { get; set; }

        public string TempPath { get; set; }
    }
}

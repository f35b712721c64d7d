namespace DorbeVex.Client.Library.Core.Jallero.I18N
{
    /// <summary>
    /// Texts of the bare-metal boot media pages.
    /// </summary>
    public static class Localization
    {
        /// <summary>A removable drive in the list: {0} drive name, {1} volume label, {2} size in GB.</summary>
        public static string UsbDriveType
        {
            get { return "{0} {1} ({2:0.#} GB)"; }
        }
    }
}

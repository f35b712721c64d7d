namespace Rmb2.Interop.PublicTypes
{
    /// <summary>
    /// A removable drive the recovery media can be written to (RmbEngine.GetRemovableDrives).
    /// </summary>
    public sealed class RemovableDriveInformation
    {
        public string Description { get; set; }

        public string Product { get; set; }

        public string Vendor { get; set; }

        /// <summary>
        /// The disk number, as the engine takes it for the media target.
        /// </summary>
        public string RmbTarget { get; set; }

        public long Size { get; set; }

        public long FirstVolumeSize { get; set; }
    }
}

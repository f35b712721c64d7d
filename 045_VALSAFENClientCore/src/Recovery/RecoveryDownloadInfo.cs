namespace VALSAFEN.Client.Core.Recovery
{
    /// <summary>
    /// What one file restore of the older queue downloads: the base version and, for an
    /// incremental version, its delta, each with its own URL and cipher mode.
    /// </summary>
    public class RecoveryDownloadInfo
    {
        public RecoveryDownloadInfo(string savePath, string serverPath, long size, RecoveryAdditionalInfo basicInfo, RecoveryAdditionalInfo deltaInfo)
        {
            SavePath = savePath;
            ServerPath = serverPath;
            Size = size;
            BasicInfo = basicInfo;
            DeltaInfo = deltaInfo;
        }

        public string SavePath { get; private set; }

        /// <summary>
        /// System name and path on the server, joined by a backslash.
        /// </summary>
        public string ServerPath { get; private set; }

        public long Size { get; private set; }

        public RecoveryAdditionalInfo BasicInfo { get; private set; }

        /// <summary>
        /// Null when the version is not a delta.
        /// </summary>
        public RecoveryAdditionalInfo DeltaInfo { get; private set; }
    }
}

namespace VALSAFEN.Client.Core.Engines.Recovery
{
    using Recovery = VALSAFEN.Contracts.BackupServer.RDSS.Recovery;

    public static class RecoveryToolsExt
    {
        /// <summary>
        /// Key of a recovery record in caches and lookups: system name, a backslash, then the file
        /// name with '?' turned into '_'; a record without a file name maps to the empty key.
        /// </summary>
        public static string CreateMapKey(this Recovery recovery)
        {
            if (string.IsNullOrEmpty(recovery.FileName))
            {
                return string.Empty;
            }

            string fileName = recovery.FileName.IndexOf('?') == -1 ? recovery.FileName : recovery.FileName.Replace('?', '_');
            string separator = fileName.Substring(0, 1) == "\\" ? string.Empty : @"\";

            return recovery.VSystemName + separator + fileName;
        }
    }
}

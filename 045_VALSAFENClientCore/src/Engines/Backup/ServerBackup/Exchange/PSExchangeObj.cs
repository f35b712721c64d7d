namespace VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Exchange
{
    /// <summary>
    /// One Exchange database as the Exchange PowerShell reports it; the helper matches these to the
    /// databases the VSS writer lists (SetPowerShellDetails).
    /// </summary>
    public class PSExchangeObj
    {
        public string Guid { get; set; }

        public string EdbFilePath { get; set; }

        public bool CircularLoggingEnabled { get; set; }

        public bool Recovery { get; set; }
    }
}

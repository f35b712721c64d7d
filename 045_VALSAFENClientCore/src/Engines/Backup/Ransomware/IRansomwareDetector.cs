using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Engines.Backup.Ransomware
{
    /// <summary>
    /// Callers pass every changed DataUnit; detection depends on how many arrive within the
    /// configured time window.
    /// </summary>
    public interface IRansomwareDetector
    {
        /// <summary>
        /// Engine that detects instances of major infection. If more than BotchedFiles files change name or property in less 
        /// than BotchedPeriod time then it is considered a major infection and Online backup considers such workstation under threat.     
        /// </summary>
        /// <param name="dataUnit">Information about the protected file.</param>
        /// <returns>True if such event has occured. Otherwise false.</returns>
        bool IsRansomware(DataUnit dataUnit);
    }
}

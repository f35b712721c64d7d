using VALSAFEN.Client.Core.Domain;

namespace VALSAFEN.Client.Core.Ransomware
{
    /// <summary>
    /// Checks whether a data unit looks affected by ransomware.
    /// </summary>
    public interface IRansomwareDetector
    {
        bool IsRansomware(DataUnit dataUnit);
    }
}

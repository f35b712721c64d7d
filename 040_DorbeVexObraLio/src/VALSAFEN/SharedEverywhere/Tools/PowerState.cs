using System.Windows.Forms;

namespace VALSAFEN.SharedEverywhere.Tools
{
    /// <summary>
    /// The machine's power source, as BackupPowerStatusWatcher reads it.
    /// </summary>
    public static class PowerState
    {
        /// <summary>
        /// True only when the system reports that it runs off the A/C line; an unknown state counts as A/C.
        /// </summary>
        public static bool IsOnBattery => SystemInformation.PowerStatus.PowerLineStatus == PowerLineStatus.Offline;
    }
}

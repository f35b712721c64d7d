using Operations.Settings;

namespace VALSAFEN.Client.Core.Settings
{
    /// <summary>
    /// The operation settings of the VALSAFEN programs (agent service, EvriTro, clean-up, messaging):
    /// operation logs come from the process's log manager, which Bootstrapper.SetupLogger set up.
    /// </summary>
    public class OperationsSettingsVALSAFEN : OperationsSettings
    {
    }
}

using VALSAFEN.Client.Core.Events.EventBus;

namespace DorbeVex.Client.Library.Events
{
    /// <summary>
    /// Aggregated results of tasks preparing
    /// </summary>
    public class PreparingBytesProgress : Event<string, long>
    {
    }
}

using VALSAFEN.Client.Core.EventBus;

namespace DorbeVex.Client.Library.Events
{
    /// <summary>
    /// The payload is an int percentage.
    /// </summary>
    public class ProgressPercent : Event<int>
    {
    }
}

/*
 * Immutable message that reports whether maintenance has started or completed; the state is fixed
 * at construction.
 */
namespace VALSAFEN.Client.Core.Engines.Backup;

public class MaitenanceStateMessage
{
    public enum States { Started, Completed};
    private readonly States state;

    public MaitenanceStateMessage(States state)
    {
        this.state = state;
    }

    public States State { get { return state; } }
}

/*
 * Agent run states; Idle is zero and is therefore the default value.
 */
namespace VALSAFEN.Client.Core.Events
{
    public enum AgentState
    {
        Idle,
        Run,
        Pause,
        Cancel
    }
}

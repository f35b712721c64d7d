/*
 * Enumerates four agent states, Idle, Run, Pause and Cancel, valued zero to three.
 */
namespace DorbeVex.Common.Events
{
    public enum AgentState
    {
        Idle,
        Run,
        Pause,
        Cancel
    }
}

namespace VALSAFEN.Client.Core.RemoteControl.Scripting
{
    /// <summary>
    /// What running a remote-control <see cref="Script"/> gave back.
    /// </summary>
    public class ScriptExecutionResult
    {
    }
}

namespace VALSAFEN.Client.Core.RemoteControl.Scripting
{
    /// <summary>
    /// What running a remote-control <see cref="Script"/> gave back.
    /// </summary>
    public class ScriptExecutionResult
    {
        /// <summary>
        /// 0 when the script succeeded.
        /// </summary>
        public int ExitCode { get; set; }

        /// <summary>
        /// What the script reported while it ran, one line a notice.
        /// </summary>
        public string Output { get; set; }
    }
}

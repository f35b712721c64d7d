namespace DorbeVex.ObraLio.RemoteControl.Scripting.XmlCommandExecutors
{
    /// <summary>
    /// The exit code of an XML command, answered to the hub as the script's exit code.
    /// </summary>
    public enum ExitCodes
    {
        Success = 0,
        Failed = 1
    }
}

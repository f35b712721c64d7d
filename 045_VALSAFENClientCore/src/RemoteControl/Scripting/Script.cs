namespace VALSAFEN.Client.Core.RemoteControl.Scripting
{
    /// <summary>
    /// A script sent by remote control for an <see cref="XmlCommandExecutors.IXmlCommandExecutor"/> to run.
    /// </summary>
    public class Script
    {
    }
}

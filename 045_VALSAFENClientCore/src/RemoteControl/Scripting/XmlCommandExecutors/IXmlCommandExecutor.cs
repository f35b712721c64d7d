/*
 * Runs a script synchronously and returns its execution result.
 */
namespace VALSAFEN.Client.Core.RemoteControl.Scripting.XmlCommandExecutors
{
    public interface IXmlCommandExecutor
    {
        ScriptExecutionResult RunScriptSync(Script script);
    }
}

/*
 * Declares an executor that runs a script synchronously and returns its result.
 */
namespace DorbeVex.ObraLio.RemoteControl.Scripting.XmlCommandExecutors
{
    public interface IXmlCommandExecutor
    {
        ScriptExecutionResult RunScriptSync(Script script);
    }
}

using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Operations;
using Operations.Logger;
using VALSAFEN.Client.Core.RemoteControl.Scripting;
using VALSAFEN.Client.Core.RemoteControl.Scripting.XmlCommandExecutors;
using VALSAFEN.Client.Core.Tools;
using VALSAFEN.Contracts.RemoteControl.XmlCommands;
using VALSAFEN.SDK;
using VALSAFEN.SDK.Contracts.DataContracts;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;

namespace DorbeVex.ObraLio.RemoteControl.Scripting.XmlCommandExecutors
{
    /// <summary>
    /// Runs an XML command of type T through the service's SDK, signed in as the script's account:
    /// the command is read from the script body, the notices of the jobs it runs are gathered in an
    /// EventsList, and the exit code with those notices is the script's result. A failure ends the
    /// command with ExitCodes.Failed and its message as the last line.
    /// </summary>
    public abstract class SdkXmlCommandExecutorBase<T> : Logged, IXmlCommandExecutor where T : SdkXmlCommandBase
    {
        protected abstract ExitCodes ExecuteWithSdk(INorvolorClient client, IdentityContract identity, EventsList eventsList, T command);

        protected abstract bool TryToGetAdditionalEvent(JobSessionContract jobSessionContract, out string eventMessage);

        public ScriptExecutionResult RunScriptSync(Script script)
        {
            var eventsList = new EventsList(TryToGetAdditionalEvent);
            ExitCodes exitCode;
            try
            {
                var command = (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(script.Body));
                var sdk = new NorvolorSDKCommunicator(() => script.Account);
                try
                {
                    exitCode = sdk.ExecuteWithGetNorvolorClient((client, identity) => ExecuteWithSdk(client, identity, eventsList, command));
                }
                finally
                {
                    // Closing the SDK client's session, which got job callbacks, waits out the close
                    // timeout (60 s) under Mono's net.tcp, so it is closed beside the answer.
                    Task.Run(() => sdk.Dispose());
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "{0} failed.", GetType().Name);
                eventsList.Add(ex.Message);
                exitCode = ExitCodes.Failed;
            }
            return new ScriptExecutionResult { ExitCode = (int)exitCode, Output = eventsList.ToString() };
        }

        /// <summary>
        /// An operation named after the calling member, in this executor's log.
        /// </summary>
        protected Operation Operation([CallerMemberName] string @do = null)
        {
            return this.Operation(0, @do);
        }
    }
}

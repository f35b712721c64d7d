using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Linq;
using DorbeVex.ObraLio.RemoteControl.Scripting.XmlCommandExecutors;
using Operations.Logger;
using VALSAFEN.Client.Core.AccountManagement;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.RemoteControl.Scripting;
using VALSAFEN.Client.Core.RemoteControl.Scripting.XmlCommandExecutors;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Contracts.RemoteControl;
using VALSAFEN.Contracts.RemoteControl.XmlCommands;
using VALSAFEN.Utils.Rc;
using VALSAFEN.Utils.Rc.BackupHub;

namespace DorbeVex.ObraLio.RemoteControl
{
    /// <summary>
    /// Opens the account hub connection of each signed-in account (signed in to the hub's channel with
    /// RemoteControlCookiesProvider), runs the XML command scripts the hub sends to it through the XML
    /// command executors, answers their receipt and results, and closes the connections.
    /// </summary>
    public class RemoteControlManager : Logged, IRemoteControlManager
    {
        private readonly string _hubUrl;
        private readonly IAccountRepository _accounts;
        private readonly IAuth _authService;
        private readonly Dictionary<string, IXmlCommandExecutor> _executors = new Dictionary<string, IXmlCommandExecutor>
        {
            { new RecoveryXmlCommand().XmlCommandType, new RecoveryXmlCommandExecutor() }
        };
        private readonly List<AccountHubProxy> _proxies = new List<AccountHubProxy>();

        public RemoteControlManager(string hubUrl, IAccountRepository accounts, IAuth authService)
        {
            _hubUrl = hubUrl;
            _accounts = accounts ?? throw new ArgumentNullException(nameof(accounts));
            _authService = authService ?? throw new ArgumentNullException(nameof(authService));
        }

        /// <summary>
        /// An account whose connection does not open is logged and left out; the others still open.
        /// </summary>
        public void OpenConnections()
        {
            foreach (var account in _accounts.LoadAll())
            {
                AccountHubProxy proxy = null;
                try
                {
                    proxy = new AccountHubProxy(_hubUrl, new RemoteControlLog(), new RemoteControlCookiesProvider(account.Credentials, _authService))
                    {
                        InternalName = account.Login,
                        ProxyParams = new ReliableHubProxyParams { AutoOpenConnection = true, AttemptsCount = 10, WaitInMsBeforeNextAttempt = 500, WaitForOpenInMs = 30000, ReExecuteAttemptsCount = 3 }
                    };
                    proxy.OpenHubConnection();
                    var opened = proxy;
                    // The script runs off the hub's receive thread, which has to read the answers of
                    // the notifications.
                    proxy.SubscribeOnExecuteScript(data => Task.Run(() => RunScript(opened, account, data)));
                    lock (_proxies)
                        _proxies.Add(proxy);
                    Log.Info("Remote control connection of {0} opened.", account.Login);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Cannot open the remote control connection of {0}.", account.Login);
                    proxy?.Dispose();
                }
            }
        }

        public void CloseConnections()
        {
            lock (_proxies)
            {
                foreach (var proxy in _proxies)
                {
                    try
                    {
                        proxy.Dispose();
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "Cannot close the remote control connection of {0}.", proxy.InternalName);
                    }
                }
                _proxies.Clear();
            }
        }

        private void RunScript(IAccountHubProxy proxy, Account account, ExecuteScriptData data)
        {
            try
            {
                string installationId = Config.Instance.InstallationId.ToString();
                proxy.NotifyScriptRecievedSync(new ScriptRecievedNotification { CommandId = data.CommandId, AccountName = account.Login, InstallationId = installationId });
                var result = Execute(account, data);
                proxy.NotifyScriptExecutedSync(new ScriptExecutedNotification
                {
                    CommandId = data.CommandId,
                    AccountName = account.Login,
                    InstallationId = installationId,
                    ExitCode = result.ExitCode,
                    ScriptOutput = result.Output
                });
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Remote control script {0} of {1} was not answered.", data.CommandId, account.Login);
            }
        }

        /// <summary>
        /// Only XML commands run; the executor is chosen by the command's XmlCommandType.
        /// </summary>
        private ScriptExecutionResult Execute(Account account, ExecuteScriptData data)
        {
            string commandType = null;
            if (data.ScriptTypeCode == (int)ScriptTypeCodes.XmlCommand)
            {
                try
                {
                    commandType = (string)XDocument.Parse(data.ScriptBody).Root.Element("XmlCommandType");
                }
                catch (Exception ex)
                {
                    return new ScriptExecutionResult { ExitCode = (int)ExitCodes.Failed, Output = ex.Message };
                }
            }
            if (commandType == null || !_executors.TryGetValue(commandType, out var executor))
            {
                return new ScriptExecutionResult { ExitCode = (int)ExitCodes.Failed, Output = $"Script type {data.ScriptTypeCode} ({commandType}) is not supported." };
            }
            return executor.RunScriptSync(new Script { Body = data.ScriptBody, Account = account });
        }
    }
}

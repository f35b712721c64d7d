using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security;
using DorbeVex.Client.Library.Core.TaskScheduler;

namespace VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Exchange
{
    /// <summary>
    /// The Exchange management shell of this machine's Exchange server, reached by remote
    /// PowerShell with the account's Exchange credentials. The runspace opens on first use.
    /// </summary>
    public class ExchangeRemotePowerShell : IExchangeRemotePowerShell
    {
        private readonly WindowsCredentials _credentials;
        private Runspace _runspace;

        public ExchangeRemotePowerShell(WindowsCredentials credentials)
        {
            _credentials = Guard.AgainstNull(credentials, nameof(credentials));
        }

        public IEnumerable<PSObject> GetMailboxDatabases()
        {
            var cmd = new Command("Get-MailboxDatabase");
            // Status must be requested, or the last backup dates come back empty.
            cmd.Parameters.Add(new CommandParameter("Status", true));
            return Query(cmd);
        }

        public bool IsDatabaseInFailedAndSuspendedState(string dbName)
        {
            var cmd = new Command("Get-MailboxDatabaseCopyStatus");
            cmd.Parameters.Add(new CommandParameter("Identity", dbName));
            return Query(cmd).Any(status => string.Equals(Convert.ToString(status.Properties["Status"]?.Value), "FailedAndSuspended", StringComparison.OrdinalIgnoreCase));
        }

        public void Dispose()
        {
            _runspace?.Dispose();
            _runspace = null;
        }

        private IEnumerable<PSObject> Query(Command cmd)
        {
            using (var shell = PowerShell.Create())
            {
                shell.Runspace = Open();
                shell.Commands.AddCommand(cmd);
                return shell.Invoke();
            }
        }

        private Runspace Open()
        {
            if (_runspace == null)
            {
                var password = new SecureString();
                foreach (char c in _credentials.Password ?? string.Empty)
                    password.AppendChar(c);
                var connection = new WSManConnectionInfo(new Uri("http://" + Environment.MachineName + "/PowerShell/"),
                    "http://schemas.microsoft.com/powershell/Microsoft.Exchange", new PSCredential(_credentials.DomainAndLogin, password));
                _runspace = RunspaceFactory.CreateRunspace(connection);
                _runspace.Open();
            }

            return _runspace;
        }
    }
}

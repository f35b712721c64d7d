namespace DorbeVex.Client.Library.Core.ServerBackup.Exchange
{
    using System;
    using System.Collections.Generic;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using System.Security;
    using DorbeVex.Common;
    using DorbeVex.Client.Library.Core.TaskScheduler;
    using VALSAFEN.Client.Core.Engines;
    using VALSAFEN.Client.Core.Settings;

    /// <summary>
    /// Executes commands against a PowerShell instance.
    /// </summary>
    public class MsExchangePowerShell : IExchangePowerShell, IDisposable
    {
        private PowerShell currentPowerShell;
        private Runspace currentRunspace;

        /// <summary>
        /// Initializes a new instance of the <see cref="MsExchangePowerShell" /> class.
        /// </summary>
        /// <param name="credentials">Credentials to be used to connect to the Exchange server.</param>
        public MsExchangePowerShell(WindowsCredentials credentials)
        {
            if (credentials == null)
            {
                throw new ArgumentNullException(q.hg(-1951912049));
            }

            PSCredential credentialToast = new PSCredential(credentials.DomainAndLogin, credentials.Password.ToSecureString());
            Uri wsCsonfigurationEndPoint = new Uri(string.Format(q.hg(-1951921115), string.Format(q.hg(-1951921135), Computer.GetComputerName(), Computer.GetDomainNameFromNetwork())));

            WSManConnectionInfo connectionInfo = new WSManConnectionInfo(wsCsonfigurationEndPoint, q.hg(-1951920665), credentialToast);

            try
            {
                string authMethod = ApplicationSettings.ExchangeAuthMethod;

                AuthenticationMechanism runSpaceAuthMethod;
                // An empty or unparsable setting leaves the mechanism unchanged; names match
                // case-insensitively.
                if (!string.IsNullOrEmpty(authMethod) && Enum.TryParse(authMethod, true, out runSpaceAuthMethod))
                {
                    connectionInfo.AuthenticationMechanism = runSpaceAuthMethod;
                }

                // The runspace keeps a copy of the connection info, so it is made once the mechanism is set.
                this.currentRunspace = RunspaceFactory.CreateRunspace(connectionInfo);
                this.currentPowerShell = PowerShell.Create();
                this.currentPowerShell.Runspace = this.currentRunspace;
                this.currentRunspace.Open();
            }
            catch
            {
                // A throwing constructor hands the caller no instance to dispose, so a partly
                // built runspace or PowerShell must be released here before rethrowing.
                this.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Disposes the unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            if (this.currentRunspace != null)
            {
                // Close only an opened runspace; it may still be unopened if Open or an earlier
                // step threw.
                if (this.currentRunspace.RunspaceStateInfo.State == RunspaceState.Opened)
                {
                    this.currentRunspace.Close();
                }

                this.currentRunspace.Dispose();
                // Nulling the fields lets Dispose run again, including after the constructor's own
                // cleanup, without touching disposed objects.
                this.currentRunspace = null;
            }

            if (this.currentPowerShell != null)
            {
                this.currentPowerShell.Dispose();
                this.currentPowerShell = null;
            }
        }

        /// <summary>
        /// Executes PowerShell command and returns the result.
        /// </summary>
        /// <param name="cmd">PowerShell command to be executed.</param>
        /// <returns>Returns the result of executed PowerShell command.</returns>
        public IEnumerable<PSObject> Query(Command cmd)
        {
            if (cmd == null)
            {
                throw new ArgumentNullException(q.hg(-1951920736));
            }

            // The runspace is only usable between construction and Dispose; after Dispose the
            // field is null.
            using (Pipeline shellPipeline = this.currentRunspace.CreatePipeline())
            {
                shellPipeline.Commands.Add(cmd);
                // Invoke collects all output before the pipeline is disposed, so the returned
                // results outlive the using block.
                return shellPipeline.Invoke();
            }
        }
    }
}

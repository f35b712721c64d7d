namespace DorbeVex.Client.Library.Core.ServerBackup.Exchange
{
    using System.Collections.Generic;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;

    /// <summary>
    /// Executes the commands against the PowerShell instance.
    /// </summary>
    internal interface IExchangePowerShell
    {
        /// <summary>
        /// Executes PowerShell command and returns the result.
        /// </summary>
        /// <param name="cmd">PowerShell command to be executed.</param>
        /// <returns>Returns the result of executed PowerShell command.</returns>
        IEnumerable<PSObject> Query(Command cmd);
    }
}

// Stand-in for Windows PowerShell 5.1's Runspace.CreatePipeline and Pipeline (Commands, Invoke),
// which 066's MsExchangePowerShell calls and PowerShellStandard.Library lacks. It hands on to the
// package's PowerShell class on the same runspace; Windows PowerShell and Exchange are not here.
using System.Collections.ObjectModel;

namespace System.Management.Automation.Runspaces
{
    public sealed class Pipeline : IDisposable
    {
        private readonly PowerShell _powerShell;

        internal Pipeline(Runspace runspace)
        {
            _powerShell = PowerShell.Create();
            _powerShell.Runspace = runspace;
        }

        public CommandCollection Commands => _powerShell.Commands.Commands;

        public Collection<PSObject> Invoke() => _powerShell.Invoke();

        public void Dispose() => _powerShell.Dispose();
    }

    public static class RunspacePipelineExtensions
    {
        public static Pipeline CreatePipeline(this Runspace runspace) => new Pipeline(runspace);
    }
}

// Stand-in for the Windows PowerShell 5.1 hosting API (System.Management.Automation:
// RunspaceConfiguration, Runspace.CreatePipeline, Get-AuthenticodeSignature) that 060's SignTool and
// DotNetFrameworkTools call; PowerShellStandard.Library lacks these members and Windows PowerShell is
// not here. Authenticode cannot be checked on this machine, so Get-AuthenticodeSignature answers a
// signature without signer and with status UnknownError: nothing counts as signed.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Security.Cryptography.X509Certificates;

namespace System.Management.Automation
{
    public enum SignatureStatus { Valid, UnknownError, NotSigned, HashMismatch, NotTrusted, NotSupportedFileFormat, Incompatible }

    public sealed class Signature
    {
        public X509Certificate2 SignerCertificate { get; internal set; }
        public SignatureStatus Status { get; internal set; }
        public string Path { get; internal set; }
    }

    public class PSObject
    {
        public PSObject(object obj) { BaseObject = obj; }
        public object BaseObject { get; }
    }
}

namespace System.Management.Automation.Runspaces
{
    public sealed class RunspaceConfiguration
    {
        public static RunspaceConfiguration Create() => new RunspaceConfiguration();
    }

    public static class RunspaceFactory
    {
        public static Runspace CreateRunspace(RunspaceConfiguration configuration) => new Runspace();
    }

    public sealed class Runspace : IDisposable
    {
        public void Open() { }
        public void Close() { }
        public Pipeline CreatePipeline() => new Pipeline();
        public void Dispose() { }
    }

    public sealed class CommandParameterCollection : List<KeyValuePair<string, object>>
    {
        public void Add(string name, object value) => Add(new KeyValuePair<string, object>(name, value));
    }

    public sealed class Command
    {
        public Command(string command) { CommandText = command; }
        public string CommandText { get; }
        public CommandParameterCollection Parameters { get; } = new CommandParameterCollection();
    }

    public sealed class Pipeline : IDisposable
    {
        public List<Command> Commands { get; } = new List<Command>();

        public Collection<PSObject> Invoke()
        {
            var outputs = new Collection<PSObject>();
            foreach (Command command in Commands)
            {
                if (command.CommandText == "Get-AuthenticodeSignature")
                {
                    string path = command.Parameters.Find(p => p.Key == "FilePath").Value as string;
                    outputs.Add(new PSObject(new Signature { Path = path, Status = SignatureStatus.UnknownError }));
                }
            }
            return outputs;
        }

        public void Dispose() { }
    }
}

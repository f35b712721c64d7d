/*
 * Signs build outputs during installer creation and checks the result. SignFileAndCheck filters by
 * configuration and extension, then signs with signtool or AzureSignTool as chosen by
 * SignToolType. It then confirms through PowerShell's Get-AuthenticodeSignature that a signature
 * is present. Two static flags limit the one-time setup to once per process per tool: downloading
 * the key with curl, or installing AzureSignTool as a global dotnet tool. GetAsmBinName separately
 * reads a generated .wxs file to find one Binary id.
 */
#region Using Directives

using Microsoft.Win32;
using VALSAFEN.Installer.WixSharp.Exceptions;
using System;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Text;
using System.Threading;
using System.Xml.Linq;

#endregion

namespace VALSAFEN.Installer.WixSharp.Tools;

/// <summary>
/// Provides some routines to process digital signing.
/// </summary>
public static class SignTool
{
    // Retries limit for signing file
    private const int _signRetriesLimit = 3;

    // Interval before sign repeat
    private const int _signRetryPauseMs = 30000;

    /// <summary>
    /// Set only after ResolveSignKey's curl call returns. If that call throws, the flag stays false
    /// and the next SignFile call tries the download again.
    /// </summary>
    private static bool IsSignFileResolved { get; set; }
    private static bool IsAzureSignToolInstalled { get; set; }

    public static void SignFileAndCheck(string filePath)
    {
        if (!IsNeedToSignFile(filePath))
        {
            return;
        }

        SignFile(filePath);

        if (!IsSigned(filePath))
        {
            // A signing run that completed but left no detectable signature is treated as a build
            // failure.
            throw new InstallerCreatorException($"Unsigned installer component was found: {filePath}");
        }
    }

    /// <summary>
    /// Examples: acev2.dll is skipped by name in any letter case, Setup.EXE lowers to .exe and is
    /// signed, and a .wxi file is not signed. Nothing is signed when IsSignPcBinaries is off.
    /// </summary>
    public static bool IsNeedToSignFile(string filePath)
    {
        if (!RebrandConfiguration.I.IsSignPcBinaries)
        {
            return false;
        }

        // Do not sign AcE
        if (Path.GetFileNameWithoutExtension(filePath).CompareTo("acev2", StringComparison.OrdinalIgnoreCase) == 0)
        {
            return false;
        }

        // Sign only installer components and executables
        var ext = Path.GetExtension(filePath).ToLower();
        if (ext != ".msi" && ext != ".exe" && ext != ".dll")
        {
            return false;
        }

        return true;
    }

    public static void SignFile(string filePath)
    {
        Console.WriteLine($"Signing '{filePath}'...");

        string cmd;
        string toolPath;
        // SignToolType is matched without regard to case. A null or unknown value falls to default
        // and throws before any tool runs.
        switch (RebrandConfiguration.I.SignToolType?.ToLower())
        {
            case "signtool":
                {
                    // In case of no local certificate, copy it from network 
                    if (!IsSignFileResolved)
                    {
                        ResolveSignKey();
                    }

                    cmd = PrepareSignCommandLineSignTool(filePath);
                    toolPath = RebrandConfiguration.I.SignToolPath;
                    break;
                }
            case "azuresigntool":
                {
                    if (!IsAzureSignToolInstalled)
                    {
                        InstallAzureSignTool();
                    }

                    cmd = PrepareSignCommandLineAzureSignTool(filePath);
                    toolPath = "AzureSignTool";
                    break;
                }
            default:
                throw new InstallerCreatorException("Unknown sign tool type: " + RebrandConfiguration.I.SignToolType);
        }

        // Sign file
        var signRetriesCnt = 0;
        // Only InstallerCreatorException is retried, and the message prints the count before
        // incrementing it. With the limit of 3, failure 0 and failure 1 each wait 30 s and retry.
        // Failure 2 raises the count to 3 and rethrows. That gives three attempts and up to 60 s
        // of waiting.
        while (true)
        {
            try
            {
                ProcessTools.Execute(toolPath, null, item => true, cmd);
            }
            catch (InstallerCreatorException e)
            {
                Console.WriteLine($"Retries {signRetriesCnt++}/{_signRetriesLimit}. Sign error: {e.Message}.");
                if (signRetriesCnt < _signRetriesLimit)
                {
                    Thread.Sleep(_signRetryPauseMs);
                    continue;
                }

                throw;
            }

            // Reached only after an attempt returns without throwing.
            break;
        }
    }

    /// <summary>
    /// Every value is wrapped in double quotes and followed by a space, and the file path comes
    /// last.
    /// </summary>
    private static string PrepareSignCommandLineSignTool(string filePath)
    {
        var cmd = new StringBuilder();
        cmd.Append("sign ");                                                                    // Sign command
        cmd.Append($"/f \"{RebrandConfiguration.I.SignKeyPathLocal}\" ");                      // Loads a cert (.pfx file) that will be used to sign.The loaded cert will be used to find an acceptable cert with name matching.
        cmd.Append("/fd SHA256 ");                                                                  // The file digest algorithm to use for creating file signatures.
        cmd.Append($"/p \"{RebrandConfiguration.I.SignKeyPassword}\" ");                       // Specifies the key password
        cmd.Append($"/d \"{RebrandConfiguration.I.ApplicationCaption}\" ");                    // Description for the signed content
        cmd.Append($"/du \"{RebrandConfiguration.I.SignProductLink}\" ");                      // Specifies the link to provide to users when the signed content is viewed in a browser
        cmd.Append($"/t \"{RebrandConfiguration.I.TimeStampUrl}\" ");                          // Specifies the timestamp server's URL. 
        cmd.Append($"\"{filePath}\"");                                                              // Binary file to sign

        return cmd.ToString();
    }

    private static string PrepareSignCommandLineAzureSignTool(string filePath)
    {
        var cmd = new StringBuilder();
        cmd.Append("sign ");
        cmd.Append($"-kvt \"{RebrandConfiguration.I.AZURE_KEY_VAULT_TENANT_ID}\" ");
        cmd.Append($"-kvu \"{RebrandConfiguration.I.AZURE_KEY_VAULT_URL}\" ");
        cmd.Append($"-kvi \"{RebrandConfiguration.I.AZURE_KEY_VAULT_CLIENT_ID}\" ");
        cmd.Append($"-kvs \"{RebrandConfiguration.I.AZURE_KEY_VAULT_CLIENT_SECRET}\" ");
        cmd.Append($"-kvc \"{RebrandConfiguration.I.AZURE_KEY_VAULT_CERTIFICATE}\" ");
        cmd.Append($"-tr \"{RebrandConfiguration.I.TimeStampUrl}\" ");
        cmd.Append($"\"{filePath}\"");
        return cmd.ToString();
    }

    private static void InstallAzureSignTool()
    {
        Console.WriteLine("Installing AzureSignTool...");
        ProcessTools.Execute("dotnet", null, null, $"tool install --global AzureSignTool");
        // The flag is set only after the install command returns, so later SignFile calls skip the
        // install.
        IsAzureSignToolInstalled = true;
    }

    /// <summary>
    /// Returns true when a signer certificate exists and the status is anything other than
    /// NotSigned.
    /// </summary>
    public static bool IsSigned(string filePath)
    {
        using (var runspace = RunspaceFactory.CreateRunspace(RunspaceConfiguration.Create()))
        {
            runspace.Open();

            using (var pipeline = runspace.CreatePipeline())
            {
                var command = new Command("Get-AuthenticodeSignature");
                command.Parameters.Add("FilePath", filePath);
                pipeline.Commands.Add(command);

                var commandOutputs = pipeline.Invoke();
                runspace.Close();

                if (!(commandOutputs[0].BaseObject is Signature pss))
                {
                    return false;
                }

                return (pss.SignerCertificate != null) && (pss.Status != SignatureStatus.NotSigned);
            }
        }
    }

    private static void ResolveSignKey()
    {
        Console.WriteLine($"Resolving sign key from '{RebrandConfiguration.I.SignKeyPath}'...");
        // The local key's folder is created first because curl's --output does not create missing
        // directories.
        Directory.CreateDirectory(Path.GetDirectoryName(RebrandConfiguration.I.SignKeyPathLocal));

        var sb = new StringBuilder();
        sb.Append($"-u{RebrandConfiguration.I.NuGetArtifactoryUserName}:{RebrandConfiguration.I.NuGetArtifactoryPassword} ");
        sb.Append($"\"{RebrandConfiguration.I.SignKeyPath}\" ");
        sb.Append($"--output \"{RebrandConfiguration.I.SignKeyPathLocal}\" ");

        Curl(sb.ToString());
        IsSignFileResolved = true;
    }

    private static void Curl(string commandLine)
    {
        ProcessTools.Execute(RebrandConfiguration.I.Curl_Console, item => item.Contains("errors"), null, commandLine);
    }

    /// <summary>
    /// Reads the Binary elements under Wix/Product in the WiX 2006 namespace. It returns the Id of
    /// the first one ending in SaveAccountCreatorRunnerSettingsXml_File, and First throws if none
    /// matches.
    /// </summary>
    public static string GetAsmBinName(string msiWxsPath)
    {
        using (var file = File.OpenRead(msiWxsPath))
        using (var reader = new StreamReader(file))
        {
            var xml = XDocument.Load(reader);
            var ns = XNamespace.Get("http://schemas.microsoft.com/wix/2006/wi");
            return xml.Element(ns + "Wix").Element(ns + "Product").Elements(ns + "Binary").ToArray()
                    .Select(item => item.Attribute("Id"))
                    .First(item => item.Value.EndsWith("SaveAccountCreatorRunnerSettingsXml_File")).Value;
        }
    }
}

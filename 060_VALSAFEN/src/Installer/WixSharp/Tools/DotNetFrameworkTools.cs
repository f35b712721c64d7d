/*
 * Detects the installed .NET Framework 4.x from the registry and can download, verify and run the
 * framework's web installer. DetectDotNetVersion only reads the registry and logs through the
 * bootstrapper Engine. InstallDotNet chains three steps: DownloadDotNet saves the file to a fresh
 * temporary folder, EnsureValidSignature checks its Authenticode status in a PowerShell runspace,
 * and the installer is then started and awaited. The installer's exit code is returned, and
 * download progress reaches the caller through the percentage callback.
 */
#region Using Directives

using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Microsoft.Win32;
using VALSAFEN.Installer.WixSharp.Exceptions;

#endregion

namespace VALSAFEN.Installer.WixSharp.Tools;

/// <summary>
/// The dot net framework tools.
/// </summary>
public static class DotNetFrameworkTools
{
    /// <summary>
    /// The detect dot net version.
    /// </summary>
    /// <param name="engine">
    /// The engine.
    /// </param>
    /// <returns>
    /// The dotnet version
    /// </returns>
    public static Tuple<Version, int> DetectDotNetVersion(Engine engine)
    {
        engine.Log(LogLevel.Standard, "Detecting .NET Framework version...");

        var version = new Version();
        var release = 0;

        // The 32-bit registry view is opened explicitly, so NDP\v4\Full is read from the same view
        // whether this process runs as 32-bit or 64-bit.
        using (var hklmKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
        {
            using (var ndp4FullKey = hklmKey.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))
            {
                // Each failure ends the chain, and a missing key leaves version at 0.0 and release
                // at 0. Release is parsed only after Version parsed. A failed Version.TryParse
                // sets version to null, so an unreadable Version value returns null with release
                // 0.
                if (ndp4FullKey == null)
                {
                    engine.Log(LogLevel.Standard, "Can't detect the .NET Framework Version");
                }
                else if (!Version.TryParse(ndp4FullKey.GetValue("Version").ToStringOrEmpty(), out version))
                {
                    engine.Log(LogLevel.Standard, "Can't parse the .NET Framework Version");
                }
                // There is no direct way to dotnet framework version
                // https://docs.microsoft.com/en-us/dotnet/framework/migration-guide/how-to-determine-which-versions-are-installed
                else if (!int.TryParse(ndp4FullKey.GetValue("Release").ToStringOrEmpty(), out release))
                {
                    engine.Log(LogLevel.Standard, "Can't parse the .NET Framework Release");
                }

                engine.Log(LogLevel.Standard, $"Detected: Version:{version}, Release:{release}");
            }
        }

        return Tuple.Create(version, release);
    }

    public static int InstallDotNet(Uri dotNetSourceUri, string chainingPackageName, Action<LogLevel, string> log, Action<int> progressPercentageCallback)
    {
        try
        {
            var installerPath = DownloadDotNet(dotNetSourceUri, log, progressPercentageCallback);
            // Verification runs before Process.Start, so a file without a valid signature is never
            // executed.
            EnsureValidSignature(installerPath);

            var install = Process.Start(
                new ProcessStartInfo(installerPath)
                {
                    Arguments = "/ChainingPackage \"" + chainingPackageName + "\""
                });

            if (install == null)
            {
                throw new InstallerException(Resources.I.CantStartNetFrameworkInstallationMessage);
            }

            install.WaitForExit();

            return install.ExitCode;
        }
        catch (Exception ex)
        {
            // Every failure, including download and signature errors, is shown in a message box
            // and then rethrown with its original stack.
            System.Windows.Forms.MessageBox.Show(ex.Message);
            throw;
        }
    }

    private static void EnsureValidSignature(string filePath)
    {
        using (var runspace = System.Management.Automation.Runspaces.RunspaceFactory.CreateRunspace(
                   System.Management.Automation.Runspaces.RunspaceConfiguration.Create()))
        {
            runspace.Open();

            using (var pipeline = runspace.CreatePipeline())
            {
                var command = new System.Management.Automation.Runspaces.Command("Get-AuthenticodeSignature");
                command.Parameters.Add("FilePath", filePath);
                pipeline.Commands.Add(command);

                var outputs = pipeline.Invoke();
                runspace.Close();

                // Only a Signature result with status Valid passes. No output, a different result
                // type or any other status throws.
                if (outputs.Count == 0
                    || !(outputs[0].BaseObject is System.Management.Automation.Signature signature)
                    || signature.Status != System.Management.Automation.SignatureStatus.Valid)
                {
                    throw new InstallerException("The downloaded .NET Framework installer does not have a valid digital signature.");
                }
            }
        }
    }

    public static string DownloadDotNet(Uri dotNetSourceUri, Action<LogLevel, string> log, Action<int> progressPercentageCallback)
    {
        var asyncOperation = new AutoResetEvent(false);
        Exception downloadError = null;

        // A new GUID-named folder keeps separate downloads apart, for example %TEMP%\<32 hex
        // digits>\ndp48-x86-x64-allos-enu.exe.
        var fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "ndp48-x86-x64-allos-enu.exe");
        Directory.CreateDirectory(Path.GetDirectoryName(fileName));
        // These ServicePointManager settings apply to the whole process and stay in effect after
        // this method returns.
        ServicePointManager.Expect100Continue = true;
        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

        using (var client = new WebClient())
        {
            client.DownloadProgressChanged += (s, e) => { progressPercentageCallback?.Invoke(e.ProgressPercentage); };

            // create delegate to process download completion
            client.DownloadFileCompleted += (s, e) =>
            {
                if (e.Error == null)
                {
                    progressPercentageCallback?.Invoke(100);
                }
                else
                {
                    downloadError = e.Error;
                }

                // Set runs on success and on failure, so the WaitOne below wakes when the download
                // ends. A stored error is rethrown on the calling thread.
                asyncOperation.Set();
            };

            client.DownloadFileAsync(dotNetSourceUri, fileName);

            // now wait until file download completes
            asyncOperation.WaitOne();

            if (downloadError != null)
            {
                throw downloadError;
            }

            return fileName;
        }
    }
}

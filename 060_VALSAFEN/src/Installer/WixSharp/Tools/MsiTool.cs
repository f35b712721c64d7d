/*
 * Build-time helpers that run external tools for the installer. RunVbScript runs a named script
 * under cscript and turns any standard-error text into an exception. PackManagedAsm wraps a
 * managed custom-action assembly into a native custom-action DLL with MakeSfxCA. It prepares
 * CustomAction.config in the working directory, copies the assembly and its two dependencies to a
 * temp folder, signs the copies, packs them and signs the result. CommandLine accumulates the
 * quoted arguments handed to ProcessTools.Execute.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using WixSharp;
using WixSharp.CommonTasks;

namespace VALSAFEN.Installer.WixSharp.Tools
{
    using File = System.IO.File;
    using Utils = global::WixSharp.Utils;

    internal static class MsiTool
    {
        /// <summary>
        /// Only the script path is quoted. The arguments are joined with single spaces, so an
        /// argument containing spaces reaches the script as several arguments.
        /// </summary>
        public static void RunVbScript(string scriptName, params string[] arguments)
        {
            var path = Paths.GetScript(scriptName);

            // The output predicate ignores standard output, but the error predicate returns true
            // for any text, so any standard-error output raises an InstallerCreatorException.
            ProcessTools.Execute("cscript.exe",
                                 null,
                                 item => true,
                                 "\"" + path + "\" " + string.Join(" ", arguments));
        }

        /// <summary>
        /// Any platform other than x64, including null, selects the x86 sfxca.dll.
        /// </summary>
        public static void PackManagedAsm(string caLibPath, string outFileName, string configFilePath, Platform? platform, params string[] assemblies)
        {
            string architecture = "x86";
            if (platform.HasValue && platform.Value == Platform.x64)
                architecture = "x64";

            var makeSfxCa = Utils.PathCombine(Compiler.WixSdkLocation, "MakeSfxCA.exe");
            var sfxSa = Utils.PathCombine(Compiler.WixSdkLocation, architecture + "\\sfxca.dll");
            var msiDll = Utils.PathCombine(Compiler.WixSdkLocation, "Microsoft.Deployment.WindowsInstaller.dll");
            var wixSharpDll = Paths.GetBuildTarget("WixSharp.dll");
            // This path is relative, so it resolves against the current working directory, and
            // MakeSfxCA receives it as a support file.
            const string tmpConfigFilePath = "CustomAction.config";

            // When no config path is given, a default config is written instead. It enables legacy
            // v2 activation and lists the runtime running the build first, followed by older
            // runtimes.
            if (configFilePath.IsNotEmpty())
            {
                // Copying is skipped when the given file already is the working-directory
                // CustomAction.config, because File.Copy onto the same path would fail. A copied
                // file is added to Compiler.TempFiles.
                if (tmpConfigFilePath.PathGetFullPath() != configFilePath.PathGetFullPath())
                {
                    File.Copy(configFilePath, tmpConfigFilePath, true);
                    Compiler.TempFiles.Add(tmpConfigFilePath);
                }
            }
            else
                using (StreamWriter sw = new StreamWriter(tmpConfigFilePath))
                    sw.Write($@"<?xml version=""1.0"" encoding=""utf-8"" ?>
                                                <configuration>
                                                    <startup useLegacyV2RuntimeActivationPolicy=""true"">
                                                        <supportedRuntime version=""v{Environment.Version.ToNoRevisionString()}""/>
                                                        <supportedRuntime version=""v4.0"" sku="".NETFramework,Version=v4.5""/>
                                                        <supportedRuntime version=""v4.0"" sku="".NETFramework,Version=v4.0""/>
                                                        <supportedRuntime version=""v2.0.50727""/>
                                                        <supportedRuntime version=""v2.0.50215""/>
                                                        <supportedRuntime version=""v1.1.4322""/>
                                                    </startup>
                                                </configuration>");

            // Removes stale output before packing. File.Delete does nothing when the file does not
            // exist.
            System.IO.File.Delete(outFileName);

            // The copies are signed rather than the originals, and dest keeps argument order,
            // which the three reassignments below rely on.
            var dest = FileTool.CopyToTemp(caLibPath, msiDll, wixSharpDll).ToArray();

            foreach (var file in dest)
                SignTool.SignFileAndCheck(file);

            caLibPath = dest[0];
            msiDll = dest[1];
            wixSharpDll = dest[2];
            // MakeSfxCA takes the output path first, then sfxca.dll, then the custom-action
            // assembly, then the support files, so this order must be kept.
            var commandLine = new CommandLine();
            commandLine.AppendPath(outFileName);
            commandLine.AppendPath(sfxSa);
            commandLine.AppendPath(caLibPath);
            commandLine.AppendPath(tmpConfigFilePath);
            commandLine.AppendPath(msiDll);
            commandLine.AppendPath(wixSharpDll);

            // Both predicates are null, so the tool's output is only echoed and never throws here.
            ProcessTools.Execute(makeSfxCa, null, null, commandLine.ToString());

            SignTool.SignFileAndCheck(outFileName);
        }
    }

    /// <summary>
    /// Builds a process argument string. AppendPath and AppendValue each add a trailing space as a
    /// separator, while Append, AppendLine and AppendFormat add none, so callers must supply
    /// separators when using those three.
    /// </summary>
    public class CommandLine
    {
        private readonly StringBuilder _sb = new StringBuilder();

        public void Append(string value)
        {
            _sb.Append(value);
        }

        public void AppendLine(string value)
        {
            _sb.Append(value);
        }

        public void AppendFormat(string format, params object[] args)
        {
            _sb.AppendFormat(format, args);
        }

        public void AppendValue(string value)
        {
            _sb.Append(value + " ");
        }

        public void AppendPath(string path)
        {
            // Quotes the path so embedded spaces survive. For example, C:\My Dir\a.dll becomes
            // "C:\My Dir\a.dll" followed by a space.
            _sb.Append("\"" + path + "\" ");
        }

        /// <summary>
        /// The result ends with the trailing space left by the last AppendPath or AppendValue call.
        /// </summary>
        public override string ToString()
        {
            return _sb.ToString();
        }
    }
}

/*
 * Drives a WiX bootstrapper bundle with little or no UI. Run reads the launch action and, for
 * install-type and uninstall actions, starts detection and then blocks until ApplyComplete fires.
 * The engine callbacks below carry the run forward: detection of the architecture-matching Backup
 * package starts an install plan, a finished detect starts an uninstall plan, and a successful
 * plan starts apply. Planning also drops the Backup package built for the other architecture and
 * skips the .NET Framework package when the installed release is new enough. A restart needed
 * after that package sets _shuttingDown, which ends the process at the next package execution.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using VALSAFEN.Installer.WixSharp;
using VALSAFEN.Installer.WixSharp.Tools;
using VALSAFEN.Installer.WixSharp.UI;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

public class CustomSilentBA : BootstrapperApplication
{
    /// <summary>
    /// Compared only against the release number from DotNetFrameworkTools, never against the
    /// Version part of the result.
    /// </summary>
    private const int MinDotnetFrameworkReleaseNumber = 528040;

    /// <summary>
    /// Set once the .NET Framework package reports that a restart is required. It is never cleared,
    /// so no later package starts in this process.
    /// </summary>
    private bool _shuttingDown;

    /// <summary>
    /// Display modes None, Passive and Embedded all count as silent; only Full is interactive.
    /// </summary>
    private bool IsSilentMode
    {
        get { return Command.Display != Display.Full; }
    }

    // Entry point that is called when the BootstrapperApplication is ready to run.
    protected override void Run()
    {
        try
        {
            // Must run before any Resources.I string is read, since those strings are shown in the
            // message boxes and log lines below.
            Resources.Init(Engine.StringVariables["Locale"]);

            // Matched ordinally, so only the exact, case-sensitive argument "-verbose" turns on
            // event tracing.
            if (Command.GetCommandLineArgs().Any(item => string.CompareOrdinal(item, "-verbose") == 0))
            {
                SubscribeToVerbose();
            }

            // Run waits on this after starting detection. It is set only by the ApplyComplete
            // handlers attached below, so Run resumes once apply has finished.
            var done = new AutoResetEvent(false);
            switch (Command.Action)
            {
                case LaunchAction.Install:
                case LaunchAction.Modify:
                case LaunchAction.Repair:
                case LaunchAction.UpdateReplace:
                case LaunchAction.UpdateReplaceEmbedded:
                    // Silent runs skip the .NET check here and go straight to detection.
                    // Interactive runs detect without the dialog only when the installed release
                    // is already new enough. The check can throw, and the outer catch then shows
                    // the exception text.
                    if (IsSilentMode || TryCheckForDotNetFrameworkVersion())
                    {
                        ApplyComplete += (s, e) => done.Set();
                        // Attached in silent mode too, so every engine error raises a message box.
                        Error += (s, e) => MessageBox.Show(e.ErrorMessage);
                        // Planning starts only from OnDetectPackageComplete, for Install, or from
                        // OnDetectComplete, for Uninstall.
                        Engine.Detect(); // Silent install
                        done.WaitOne();
                    }
                    else
                    {
                        new ProgressFrm(this).ShowDialog();
                    }
                    break;

                case LaunchAction.Uninstall:
                    ApplyComplete += (s, e) => done.Set();
                    Error += (s, e) => MessageBox.Show(e.ErrorMessage);
                    Engine.Detect(); // Silent uninstall
                    done.WaitOne();
                    break;

                case LaunchAction.Unknown:
                    break;

                case LaunchAction.Layout:
                    break;

                case LaunchAction.Help:
                    break;
            }
        }
        catch (Exception e)
        {
            // The exception is shown and control falls through to Quit, so Quit is reached on this
            // path too.
            MessageBox.Show(e.ToString());
        }

        Engine.Quit(0); // Quit is performed as the final step of a successful installation/uninstallation.
    }

    protected override void OnPlanComplete(PlanCompleteEventArgs args)
    {
        // A negative status is a failure HRESULT. Only a successful plan moves on to apply.
        if (args.Status >= 0)
        {
            // IntPtr.Zero passes no parent window handle to the engine.
            Engine.Apply(IntPtr.Zero);
        }
        base.OnPlanComplete(args);
    }

    protected override void OnDetectComplete(DetectCompleteEventArgs args)
    {
        // if we're automatically uninstalling using the BA, go ahead and apply after successful detect.
        if (Command.Action == LaunchAction.Uninstall)
        {
            Engine.Log(LogLevel.Verbose, "Invoking automatic plan for uninstall");
            // Uninstall needs no per-package decision, so the plan starts as soon as detection
            // finishes.
            Engine.Plan(LaunchAction.Uninstall);
        }

        base.OnDetectComplete(args);
    }

    protected override void OnPlanPackageBegin(PlanPackageBeginEventArgs args)
    {
        // For any id other than "Backup" this gives the id for the running OS. On a 64-bit system
        // "Backup_X86" maps to "Backup_X64", does not match, and is set to None, while
        // "Backup_X64" keeps its default state.
        string backupPackageId = GetBackupPackageId(args.PackageId);

        // Ids that do not start with "Backup" are never affected here, even though a backup id is
        // computed for them.
        if ((args.PackageId.StartsWith("Backup")) && (args.PackageId != backupPackageId))
        {
            args.State = RequestState.None;
        }
        else if (args.PackageId == "DotnetInstaller" && TryCheckForDotNetFrameworkVersion())
        {
            args.State = RequestState.None;
        }

        base.OnPlanPackageBegin(args);
    }

    protected override void OnDetectPackageComplete(DetectPackageCompleteEventArgs args)
    {
        // This selects one package to drive install decisions: the literal "Backup" or the one for
        // the current OS architecture.
        string backupPackageId = GetBackupPackageId(args.PackageId);

        if ((Command.Action == LaunchAction.Install) && (args.PackageId == backupPackageId))
        {
            // The states marked not supported fall through to base without planning. Any state not
            // listed throws.
            switch (args.State)
            {
                case PackageState.Unknown:
                    // Not supported.
                    break;
                case PackageState.Cached:
                    // Not supported.
                    break;
                case PackageState.Superseded:
                    // Not supported.
                    break;
                // An obsolete backup package means a newer product is present. The run quits
                // without calling base.
                case PackageState.Obsolete:
                    Engine.Log(LogLevel.Standard, Resources.I.DowngradeWarningMessage + ". PackageId: " + args.PackageId);

                    MessageBox.Show(Resources.I.DowngradeWarningMessage, Resources.I.MsgBoxWarningCaption, 
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    Engine.Quit(0);
                    return;

                case PackageState.Absent:
                    // The first argument beginning with "installdir=" wins, in any case.
                    // "InstallDir=C:\App" gives "C:\App", because the two prefixes have the same
                    // length.
                    var installDirArg = Command.GetCommandLineArgs()
                                                .FirstOrDefault(item => item.StartsWith("installdir=", StringComparison.OrdinalIgnoreCase));
                    if (installDirArg != null)
                        Engine.StringVariables["InstallDir"] = installDirArg.Substring("InstallDir=".Length);

                    // The locale goes into its own variable, separate from the "Locale" variable
                    // used to load Resources.
                    var localeArg = Command.GetCommandLineArgs()
                                           .FirstOrDefault(item => item.StartsWith("locale=", StringComparison.OrdinalIgnoreCase));
                    if (localeArg != null)
                        Engine.StringVariables["CommandLineLocale"] = localeArg.Substring("locale=".Length);

                    // The flag is true only when "donotlaunchvallelin" is passed as a whole
                    // argument, ignoring case.
                    bool launchVallelin = Command.GetCommandLineArgs()
                                                 .Any(item => item.CompareTo("donotlaunchvallelin", StringComparison.OrdinalIgnoreCase) == 0);
                    // bool.ToString gives "True" or "False", which is lowered to "true" or "false"
                    // for the bundle's conditions.
                    Engine.StringVariables["DoNotLaunchVallelin"] = launchVallelin.ToString().ToLower();

                    // This is the only place an install plan is started, so an install plans only
                    // when this package is detected absent.
                    Engine.Plan(LaunchAction.Install);
                    break;

                // An already-present package ends the run after the warning, and base is not
                // called.
                case PackageState.Present:
                    Engine.Log(LogLevel.Standard, Resources.I.AlreadyInstalledWarningMessage + ". PackageId: " + args.PackageId);

                    MessageBox.Show(Resources.I.AlreadyInstalledWarningMessage, Resources.I.MsgBoxWarningCaption, 
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    Engine.Quit(0);
                    return;

                default:
                    throw new System.ComponentModel.InvalidEnumArgumentException();
            }
        }

        base.OnDetectPackageComplete(args);
    }

    protected override void OnExecutePackageBegin(ExecutePackageBeginEventArgs args)
    {
        // Set after a .NET package asked for a restart. Killing the process stops any further
        // package from executing before the machine restarts.
        if (_shuttingDown)
        {
            Process.GetCurrentProcess().Kill();
            return;
        }

        base.OnExecutePackageBegin(args);
    }

    protected override void OnExecutePackageComplete(ExecutePackageCompleteEventArgs args)
    {
        // Only the .NET Framework package gets restart and failure handling; all other packages go
        // straight to base.
        if (args.PackageId == "DotnetInstaller")
        {
            string appCaption = Engine.StringVariables["ApplicationCaption"];

            if (args.Restart == ApplyRestart.RestartRequired)
            {
                // Set even in silent mode, so later packages are stopped there as well, with no
                // prompt shown.
                _shuttingDown = true;

                if (!IsSilentMode)
                {
                    var status = MessageBox.Show(Resources.I.CustomSilentBA_OnExecutePackageComplete_You_have_to_restart_your_computer_to_finish_installation__Restart_now_, Resources.I.MsgBoxWarningCaption, 
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                    if (status == DialogResult.Yes)
                    {
                        try
                        {
                            // 1641 is the Windows Installer exit code for a restart that has been
                            // started. shutdown.exe with "/r /t 0" then restarts at once.
                            Engine.Quit(1641);
                            Process.Start(System.IO.Path.Combine(Environment.SystemDirectory, "shutdown.exe"), "/r /t 0");
                        }
                        catch
                        {
                            MessageBox.Show(Resources.I.CustomSilentBA_OnExecutePackageComplete_There_is_a_problem_with_computer_restart__Please_restart_manually_, 
                                Resources.I.MsgBoxWarningCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                    else
                    {
                        MessageBox.Show(Resources.I.CustomSilentBA_OnExecutePackageComplete_Please_restart_manually_in_order_to_finish_installation, Resources.I.MsgBoxWarningCaption, 
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
            else if (args.Status != 0)
            {
                MessageBox.Show(
                    string.Format(Resources.I.CustomSilentBA_OnExecutePackageComplete__NET_Framework_installation_process_was_unsuccessful, appCaption),
                    Resources.I.MsgBoxWarningCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        base.OnExecutePackageComplete(args);
    }

    /// <summary>
    /// Despite its name, this rethrows detection failures after logging them and, when interactive,
    /// showing them. Callers must handle the exception.
    /// </summary>
    private bool TryCheckForDotNetFrameworkVersion()
    {
        Tuple<Version, int> currentDotNetFrameworkVersion;
        try
        {
            currentDotNetFrameworkVersion = DotNetFrameworkTools.DetectDotNetVersion(Engine);
        }
        catch (Exception e)
        {
            Engine.Log(LogLevel.Standard, e.Message);
            if (!IsSilentMode)
            {
                MessageBox.Show(e.Message, Resources.I.CustomSilentBA_TryCheckForDotNetFrameworkVersion_Installation_Error,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            throw;
        }

        Engine.Log(LogLevel.Standard, $"Required .NET Framework Version:{InstallerConstants.MinDotnetFrameworkVersion}, Release:{MinDotnetFrameworkReleaseNumber}");
        // Only the release number decides the result. A release of 500000 gives false, and 528040
        // itself passes because the comparison is >=.
        var result = (currentDotNetFrameworkVersion.Item2 >= MinDotnetFrameworkReleaseNumber);
        Engine.Log(LogLevel.Standard, result ? "Meet requirements" : "Does not meet requirements");

        return currentDotNetFrameworkVersion.Item2 >= MinDotnetFrameworkReleaseNumber;
    }

    private string GetBackupPackageId(string packageId)
    {
        // The literal "Backup" id maps to itself. Every other id maps by OS bitness alone, not by
        // its own text.
        if (packageId == "Backup")
            return "Backup";

        if (!Environment.Is64BitOperatingSystem)
            return "Backup_X86";

        return "Backup_X64";
    }

    /// <summary>
    /// Each handler passes the event name and its arguments to WriteToLog. The Error and
    /// ApplyComplete handlers added in Run still fire alongside these.
    /// </summary>
    public void SubscribeToVerbose()
    {
        Startup += (s, e) => WriteToLog(e, "Startup");
        Shutdown += (s, e) => WriteToLog(e, "Shutdown");
        SystemShutdown += (s, e) => WriteToLog(e, "SystemShutdown");
        DetectBegin += (s, e) => WriteToLog(e, "DetectBegin");
        DetectForwardCompatibleBundle += (s, e) => WriteToLog(e, "DetectForwardCompatibleBundle");
        DetectUpdateBegin += (s, e) => WriteToLog(e, "DetectUpdateBegin");
        DetectUpdate += (s, e) => WriteToLog(e, "DetectUpdate");
        DetectUpdateComplete += (s, e) => WriteToLog(e, "DetectUpdateComplete");
        DetectPriorBundle += (s, e) => WriteToLog(e, "DetectPriorBundle");
        DetectRelatedBundle += (s, e) => WriteToLog(e, "DetectRelatedBundle");
        DetectPackageBegin += (s, e) => WriteToLog(e, "DetectPackageBegin");
        DetectCompatiblePackage += (s, e) => WriteToLog(e, "DetectCompatiblePackage");
        DetectRelatedMsiPackage += (s, e) => WriteToLog(e, "DetectRelatedMsiPackage");
        DetectTargetMsiPackage += (s, e) => WriteToLog(e, "DetectTargetMsiPackage");
        DetectMsiFeature += (s, e) => WriteToLog(e, "DetectMsiFeature");
        DetectPackageComplete += (s, e) => WriteToLog(e, "DetectPackageComplete");
        DetectComplete += (s, e) => WriteToLog(e, "DetectComplete");
        PlanBegin += (s, e) => WriteToLog(e, "PlanBegin");
        PlanRelatedBundle += (s, e) => WriteToLog(e, "PlanRelatedBundle");
        PlanPackageBegin += (s, e) => WriteToLog(e, "PlanPackageBegin");
        PlanCompatiblePackage += (s, e) => WriteToLog(e, "PlanCompatiblePackage");
        PlanTargetMsiPackage += (s, e) => WriteToLog(e, "PlanTargetMsiPackage");
        PlanMsiFeature += (s, e) => WriteToLog(e, "PlanMsiFeature");
        PlanPackageComplete += (s, e) => WriteToLog(e, "PlanPackageComplete");
        PlanComplete += (s, e) => WriteToLog(e, "PlanComplete");
        ApplyBegin += (s, e) => WriteToLog(e, "ApplyBegin");
        ApplyPhaseCount += (s, e) => WriteToLog(e, "ApplyPhaseCount");
        Elevate += (s, e) => WriteToLog(e, "Elevate");
        RegisterBegin += (s, e) => WriteToLog(e, "RegisterBegin");
        RegisterComplete += (s, e) => WriteToLog(e, "RegisterComplete");
        UnregisterBegin += (s, e) => WriteToLog(e, "UnregisterBegin");
        UnregisterComplete += (s, e) => WriteToLog(e, "UnregisterComplete");
        CacheBegin += (s, e) => WriteToLog(e, "CacheBegin");
        CachePackageBegin += (s, e) => WriteToLog(e, "CachePackageBegin");
        CacheAcquireBegin += (s, e) => WriteToLog(e, "CacheAcquireBegin");
        CacheAcquireProgress += (s, e) => WriteToLog(e, "CacheAcquireProgress");
        ResolveSource += (s, e) => WriteToLog(e, "ResolveSource");
        CacheAcquireComplete += (s, e) => WriteToLog(e, "CacheAcquireComplete");
        CacheVerifyBegin += (s, e) => WriteToLog(e, "CacheVerifyBegin");
        CacheVerifyComplete += (s, e) => WriteToLog(e, "CacheVerifyComplete");
        CachePackageComplete += (s, e) => WriteToLog(e, "CachePackageComplete");
        CacheComplete += (s, e) => WriteToLog(e, "CacheComplete");
        ExecuteBegin += (s, e) => WriteToLog(e, "ExecuteBegin");
        ExecutePackageBegin += (s, e) => WriteToLog(e, "ExecutePackageBegin");
        ExecutePatchTarget += (s, e) => WriteToLog(e, "ExecutePatchTarget");
        Error += (s, e) => WriteToLog(e, "Error");
        Progress += (s, e) => WriteToLog(e, "Progress");
        ExecuteMsiMessage += (s, e) => WriteToLog(e, "ExecuteMsiMessage");
        ExecuteFilesInUse += (s, e) => WriteToLog(e, "ExecuteFilesInUse");
        ExecutePackageComplete += (s, e) => WriteToLog(e, "ExecutePackageComplete");
        ExecuteComplete += (s, e) => WriteToLog(e, "ExecuteComplete");
        RestartRequired += (s, e) => WriteToLog(e, "RestartRequired");
        ApplyComplete += (s, e) => WriteToLog(e, "ApplyComplete");
        ExecuteProgress += (s, e) => WriteToLog(e, "ExecuteProgress");
        LaunchApprovedExeBegin += (s, e) => WriteToLog(e, "LaunchApprovedExeBegin");
        LaunchApprovedExeComplete += (s, e) => WriteToLog(e, "LaunchApprovedExeComplete");
    }

    /// <summary>
    /// Reads every public property of the event args by reflection and writes them as one verbose
    /// log entry. A property that is a ReadOnlyCollection&lt;string&gt; is written as "[Name]:[]"
    /// with one indented line per item; any other property is written as "[Name]=value".
    /// </summary>
    private void WriteToLog(EventArgs args, string methodName = null)
    {
        var st = new System.Text.StringBuilder();
        try
        {
            foreach (var item in args.GetType().GetProperties())
            {
                var prop = item.GetValue(args) as ReadOnlyCollection<string> ;
                if (prop != null)
                {
                    st.AppendLine("\t[" + item.Name + "]:[]");
                    foreach (var i in prop)
                    {
                        st.AppendLine("\t\t" + i);
                    }
                }
                else
                {
                    st.AppendLine(string.Format("\t[{0}]={1}", item.Name, item.GetValue(args)));
                }
            }
        }
        catch (Exception ex)
        {
            st.Append(ex.Message); 
        }

        // The entry begins with the event name in brackets, for example "[DetectBegin]:", followed
        // by the property lines.
        Engine.Log(LogLevel.Verbose, string.Format("[{0}]:\r\n{1}\r\n", methodName, st));
    }
}

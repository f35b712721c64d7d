/*
 * Prepares and launches the RMB build around an RmbHelper. Each public entry point first rejects
 * unsuitable Windows versions, turns the launch type into BMR creation flags, then calls
 * PrepareBinaries, which reads those flags to generate configs and to copy, unpack and relocate
 * binaries. PrepareForBuild then either writes the helper's full init XML to a caller-given path
 * or returns the init parameters. ShowRmbWizard writes the base XML as RMBInit.xml, starts the
 * wizard and waits for it. Whether an MSI repository is used and whether RMB must be unpacked are
 * decided once in the constructor and stay fixed for the instance.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Jalderia.Base;
using Jalderia.Base.Rmb;
using Jalderia.Base.Tracing;
using Jalderia.Common;
using Jalderia.Sdk.Directory;
using Jalderia.Sdk.Security;

namespace Jalderia.Sdk.Rmb
{
    public sealed class RmbRunner
    {
        /// <summary>
        /// Install root of the product: IsRmbInstalled looks for program\Console\RMBStorage under
        /// it, and it is the binaries base whenever no MSI repository is present.
        /// </summary>
        private const string ProductBasePath = @"C:\Program Files\Baremetal backup";
        private readonly TraceSource traceSource;
        private readonly IJalderiaComponentManager componentManager;
        /// <summary>
        /// Set by SetBmrFlags at the start of each public call and read later by PrepareBinaries,
        /// so the two must run in that order; calls overlapping on one instance share this field.
        /// </summary>
        private JalderiaBareMetalRecoveryConfigCreationFlags bmrFlags;
        private RmbHelper rmbHelper;
        private const string ReDownloadDirectoryName = "0767DD04-3D72-4489-BEB0-7AD0196309F2";
        /// <summary>
        /// Both flags are computed once by ConfigureRmbHelper, so an RMB installed or removed after
        /// construction is not noticed by this instance.
        /// </summary>
        private bool needUnpackRmb;
        private bool useMsiRepository;

        internal RmbRunner(IJalderiaComponentManager componentManager, TraceSource trace)
        {
            this.componentManager = componentManager;
            traceSource = trace;
            ConfigureRmbHelper();
        }

        public void PrepareForBuild(RmbLaunchType launchType, string pathToXmlConfig)
        {
            if (!IsSystemAdkCapable())
            {
                throw new ApplicationException("The OS version does not support for ADK.");
            }

            // CurrentAdmin adds UseCurrentAdminServer and DefaultAdminPort adds UseDefaultPort to
            // UseDefaultAdminServer; SpecifiedAdmin keeps only that base flag; any other value
            // gives WithoutAdminServer.
            switch (launchType)
            {
                case RmbLaunchType.CurrentAdmin:
                    SetBmrFlags(true, false);
                    break;
                case RmbLaunchType.DefaultAdminPort:
                    SetBmrFlags(false, true);
                    break;
                case RmbLaunchType.SpecifiedAdmin:
                    SetBmrFlags(false, false);
                    break;
                default:
                    SetBmrFlags();
                    break;
            }

            PrepareBinaries(true, true);
            var config = rmbHelper.GetRmbInitParams();
            try
            {
                // Opened with append set to false, so an existing file at pathToXmlConfig is
                // overwritten; failures to create or write it are traced with the path and
                // rethrown unchanged.
                using (var sw = new StreamWriter(pathToXmlConfig, false))
                {
                    sw.Write(config.GetXmlConfig().InnerXml);
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                traceSource.TraceException(
                    TraceEventType.Error, ex, @"Cannot save the RMB Engine configuration parameters to '{0}'", pathToXmlConfig);
                throw;
            }
        }

        public RmbInitParameters PrepareForBuild(RmbLaunchType launchType)
        {
            if (!IsSystemAdkCapable())
            {
                throw new ApplicationException("The OS version does not support for ADK.");
            }

            switch (launchType)
            {
                case RmbLaunchType.CurrentAdmin:
                    SetBmrFlags(true, false);
                    break;
                case RmbLaunchType.DefaultAdminPort:
                    SetBmrFlags(false, true);
                    break;
                case RmbLaunchType.SpecifiedAdmin:
                    SetBmrFlags(false, false);
                    break;
                default:
                    SetBmrFlags();
                    break;
            }

            PrepareBinaries(true, true);
            return rmbHelper.GetRmbInitParams();
        }

        public void ShowRmbWizard(RmbLaunchType launchType)
        {
            if (!IsSystemAdkCapable())
            {
                throw new ApplicationException("The OS version does not support for ADK.");
            }

            switch (launchType)
            {
                case RmbLaunchType.CurrentAdmin:
                    SetBmrFlags(true, false);
                    break;
                case RmbLaunchType.DefaultAdminPort:
                    SetBmrFlags(false, true);
                    break;
                case RmbLaunchType.SpecifiedAdmin:
                    SetBmrFlags(false, false);
                    break;
                default:
                    SetBmrFlags();
                    break;
            }

            PrepareBinaries(false, false);
            // Runs before the init parameters are read and before RunRmbWizard hands
            // RmbWizardConfigPath to the wizard.
            rmbHelper.GenerateRmbWizardConfig();
            var config = rmbHelper.GetRmbInitParams();
            // Unlike PrepareForBuild, the base XML from GetBaseXmlConfig goes to a fixed
            // RMBInit.xml inside the RMB directory, replacing any earlier one.
            var pathToXmlConfig = Path.Combine(rmbHelper.RmbDirectoryPath, "RMBInit.xml");
            try
            {
                using (var sw = new StreamWriter(pathToXmlConfig, false))
                {
                    sw.Write(config.GetBaseXmlConfig().InnerXml);
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                traceSource.TraceException(
                    TraceEventType.Error, ex, @"Cannot save the RMB Engine default configuration parameters to '{0}'", pathToXmlConfig);
                throw;
            }

            var process = RunRmbWizard();
            process.WaitForExit();
        }

        private static bool IsRmbInstalled()
        {
            // RMB counts as installed only when the RMBStorage folder exists; its absence makes
            // the constructor choose to unpack RMB.
            return System.IO.Directory.Exists(Path.Combine(ProductBasePath, @"program\Console", "RMBStorage"));
        }

        private static bool IsMsiRepositoryExist(IJalderiaComponentManager compManager)
        {
            return compManager.ComponentMask.HasFlag(JalderiaComponentFlag.BmrMsiRepository);
        }

        /// <summary>
        /// Returns false off Windows NT, for major versions below 6, and for version 6.0 when WMI
        /// reports product type 1; every other NT version passes.
        /// </summary>
        private static bool IsSystemAdkCapable()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return false;
            }
            if (Environment.OSVersion.Version.Major < 6)
            {
                return false;
            }
            if (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 0)
            {
                // Only version 6.0 consults WMI; First throws InvalidOperationException if the
                // query returns no instance.
                using (var searcher = new System.Management.ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem"))
                using (var os = searcher.Get().OfType<System.Management.ManagementObject>().First())
                {
                    if ((uint)os["ProductType"] == 1)
                    {
                        // is workstation
                        return false;
                    }
                }
            }
            
            return true;
        }

        private void ConfigureRmbHelper()
        {
            useMsiRepository = IsMsiRepositoryExist(componentManager);
            needUnpackRmb = !IsRmbInstalled();
            // With an MSI repository, binaries go to the ReDownloadDirectoryName folder under the
            // temp path; otherwise they go to ProductBasePath. The RMB base follows the binaries
            // only when RMB must be unpacked. A repository with no RMBStorage puts both in the
            // temp folder. A repository with RMB installed gives temp binaries and ProductBasePath
            // for RMB. With no repository, both are ProductBasePath.
            var basePathForBinaries = useMsiRepository ? Path.Combine(Path.GetTempPath(),
                ReDownloadDirectoryName) : ProductBasePath;
            var rmbBasePath = needUnpackRmb ? basePathForBinaries : ProductBasePath;
            rmbHelper = new RmbHelper(basePathForBinaries, rmbBasePath, traceSource);
        }

        private void PrepareBinaries(bool relocateRecoveryMedia, bool relocateProductConfigs)
        {
            
            if (useMsiRepository)
            {
                rmbHelper.RecreateDirectory(rmbHelper.BaseBuildPath);
            }

            // The component is cast directly, so a component of another type fails with
            // InvalidCastException; all three configs are generated before any package is copied
            // or unpacked.
            var bmr = (IJalderiaBareMetalRecoveryConfig) componentManager.GetComponent(JalderiaComponentFlag.BareMetalRecoveryConfig);
            rmbHelper.GenerateBmrConfig(bmr, bmrFlags);
            rmbHelper.GenerateServiceConfig(bmr);
            rmbHelper.GenerateLinuxLiveCdConfig(bmr, bmrFlags);
            if (useMsiRepository)
            {
                // The recovery role's name and needUnpackRmb are passed on, and product packages
                // are unpacked right after the copy.
                rmbHelper.CopyProductPackages(componentManager, bmr.RecoveryRole.ToString(), needUnpackRmb);
                rmbHelper.UnpackProductPackages();
            }

            if (needUnpackRmb)
            {
                rmbHelper.UnpackRmb();
            }
            if (relocateProductConfigs)
            {
                rmbHelper.RelocateProductConfigs();
            }
            if (relocateRecoveryMedia)
            {
                rmbHelper.RelocateWinpeBinaries();
            }
        }

        private Process RunRmbWizard()
        {
            // A missing wizard executable is traced with its path and then a plain Exception is
            // thrown, so the path is only available from the trace.
            if (!File.Exists(rmbHelper.RmbWizardAppPath))
            {
                var message = String.Format("File '{0}' not found. Unable to start the program",
                    rmbHelper.RmbWizardAppPath);
                traceSource.TraceMessage(TraceEventType.Error, message);
                throw new Exception();
            }

            // The trimmed config path is wrapped in double quotes when it contains a space, so the
            // wizard receives it as one argument; for example C:\Program Files\a.xml becomes
            // "C:\Program Files\a.xml".
            var path = rmbHelper.RmbWizardConfigPath.Trim();
            if (path.Contains(' '))
            {
                path = "\"" + path + "\"";
            }
            var info = new ProcessStartInfo(rmbHelper.RmbWizardAppPath, path)
                           {
                               UseShellExecute = true,
                               WorkingDirectory = rmbHelper.RmbDirectoryPath
                           };
            traceSource.TraceMessage(TraceEventType.Information, "Run the RMB Wizard.");
            return Process.Start(info);
        }

        private void SetBmrFlags()
        {
            bmrFlags = JalderiaBareMetalRecoveryConfigCreationFlags.WithoutAdminServer;
        }

        private void SetBmrFlags(bool useCurrentAdminServer, bool useDefaultPort)
        {
            // UseDefaultAdminServer is always the base; useCurrentAdminServer takes precedence
            // through else-if, so passing true for both adds only UseCurrentAdminServer.
            bmrFlags = JalderiaBareMetalRecoveryConfigCreationFlags.UseDefaultAdminServer;
            if (useCurrentAdminServer)
            {
                bmrFlags |= JalderiaBareMetalRecoveryConfigCreationFlags.UseCurrentAdminServer;
            }
            else if (useDefaultPort)
            {
                bmrFlags |= JalderiaBareMetalRecoveryConfigCreationFlags.UseDefaultPort;
            }
        }
    }
}

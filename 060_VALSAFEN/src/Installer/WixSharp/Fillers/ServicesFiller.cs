#region Using Directives

using System.Linq;
using VALSAFEN.Installer.WixSharp.Tools;
using WixSharp;

#endregion

namespace VALSAFEN.Installer.WixSharp.Fillers;

/// <summary>
/// The services filler.
/// </summary>
public class ServicesFiller : IProjectFiller
{
    public void Fill(Project project)
    {
        // First throws if obralio.service.exe is not among the files of the first directory, so the
        // component fillers must run before this one.
        var file = project.Dirs[0].FindFiles("obralio.service.exe").First();

        // Every failure restarts the service after 30 s, and the failure count resets after one
        // day. PreShutdownDelay is 180000 ms, that is 3 minutes. DependsOn lists two services
        // separated by a semicolon. DisplayName falls back to the application name when the
        // override is null or empty.
        var serviceInstaller = new ServiceInstaller
        {
            Name = "sagentservice",
            Description = "This service is or backing up data that involves sending a copy of the data over the network to an off-site server.",

            DependsOn = "Dnscache;Dhcp",
            // Start the service only if the Install method of any of the component is called.
            StartOn = SvcEvent.Install,
            // Stop the service if  Install/Uninstall method of any of the component is called
            // and wait for this event to complete.
            StopOn = SvcEvent.InstallUninstall_Wait,

            // Remove the service on uninstall.
            RemoveOn = SvcEvent.Uninstall_Wait,

            // Specifies that a service should be started only after other auto-start services have started during system startup, and the start operation is delayed slightly.
            DelayedAutoStart = true,
            // Specifies that the service is configured at SERVICE_SID_TYPE_NONE level
            // (no SID). Supersedes SidTypeUnrestricted attribute.
            ServiceSid = global::WixSharp.ServiceSid.none,
            FirstFailureActionType = global::WixSharp.FailureActionType.restart,
            SecondFailureActionType = global::WixSharp.FailureActionType.restart,
            ThirdFailureActionType = global::WixSharp.FailureActionType.restart,
            // RestartService must specify a nonnegative delay value, in seconds,
            // before issuing the restart of the service.
            RestartServiceDelayInSeconds = 30,
            // ResetPeriodInDays must specify a nonnegative number of days after the 
            // previous service failure before the failure count of the service is reset to 0.
            ResetPeriodInDays = 1,
            // PreShutdownDelay may specify the maximum time, in milliseconds, 
            // that the Service Control Manager should wait for the pre- shutdown operation	
            // to complete after sending a preshutdown 
            // notification and before proceeding to the shutdown of the service.
            PreShutdownDelay = 180000,

            Type = SvcType.ownProcess,
            DisplayName = RebrandConfiguration.I.ServiceDisplayNameOverride.IfNotNullOrEmpty(RebrandConfiguration.I.RebrandedAppName),
            RebootMessage = "Failure actions do not specify reboot",
        };

        file.ServiceInstaller = serviceInstaller;
    }
}

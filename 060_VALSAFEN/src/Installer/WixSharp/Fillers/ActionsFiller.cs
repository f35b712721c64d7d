/*
 * Registers the installer's custom actions and WiX include fragments on the project. Actions.wxi
 * and most of the custom actions are added unconditionally. Three settings on the shared
 * RebrandConfiguration each add one more item: the VellaDor build type, the context-menu flag and
 * the launch-after-install flag. Each custom action comes from its static Create factory and is
 * appended with AddAction in the order written here.
 */
#region Using Directives

using VALSAFEN.Installer.WixSharp.CustomActions;
using WixSharp;
using WixSharp.CommonTasks;

#endregion

namespace VALSAFEN.Installer.WixSharp.Fillers;

/// <summary>
/// The actions filler.
/// </summary>
public class ActionsFiller : IProjectFiller
{
    /// <summary>
    /// The fill.
    /// </summary>
    /// <param name="project">
    /// The project.
    /// </param>
    public void Fill(Project project)
    {
        // Actions.wxi is always included; the two conditional includes below use the same flags
        // that make BinariesFiller ship VALSAFEN_BACKUP.exe and VALSAFEN.ShellExtTools.exe.
        project.AddXmlInclude(Paths.GetIncludeItem("Actions.wxi"));
        project.AddAction(SaveAccountCreatorRunnerSettingsXmlCustomAction.Create());

        if (RebrandConfiguration.I.PCConfig_BuildType == "VellaDor")
        {
            project.AddXmlInclude(Paths.GetIncludeItem("ActionsVellaDor.wxi"));
        }

        if (RebrandConfiguration.I.PCConfig_CtxMenu_Enable)
        {
            project.AddXmlInclude(Paths.GetIncludeItem("ActionsShellExtension.wxi"));
        }

        project.AddAction(MoveFileCustomAction.Create());
        project.AddAction(SetLocaleCustomAction.Create());

        // This is the only custom action that depends on a setting. When
        // LaunchValleLinAfterInstall is false, the project gets no launch action at all.
        if (RebrandConfiguration.I.LaunchValleLinAfterInstall)
        {
            project.AddAction(LaunchValleLinCustomAction.Create());
        }

        project.AddAction(InitAccountCustomAction.Create());
        project.AddAction(TerminateAllRunningProcessesCustomAction.Create());
        project.AddAction(ProtectOldConfigsCustomAction.Create());
        project.AddAction(RestoreOldConfigsCustomAction.Create());
        project.AddAction(RemoveOldConfigsCustomAction.Create());
        project.AddAction(UninstallerCustomAction.Create());
        project.AddAction(RemovePermanentFilesCustomAction.Create());
        project.AddAction(WaitForObraLioExitCustomAction.Create());
        project.AddAction(ConfigureObraLioServiceCustomAction.Create());
    }
}

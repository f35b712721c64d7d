/*
 * Runs a fixed sequence of IProjectFiller steps that together populate one WixSharp Project. Every
 * filler changes the same project object, and list order is call order, so later fillers rely on
 * what earlier ones added. ServicesFiller looks up obralio.service.exe among files the component
 * fillers created, and RemoveFileFiller searches the directory tree they built. Moving the
 * component fillers after either of them makes those lookups throw.
 */
#region Using Directives

using System.Collections.Generic;
using WixSharp;

#endregion

namespace VALSAFEN.Installer.WixSharp.Fillers;

/// <summary>
/// The project fillers.
/// </summary>
public class ProjectFillers
{
    /// <summary>
    /// The list of the fillers.
    /// </summary>
    private readonly List<IProjectFiller> _fillers = new()
                                                        {
                                                            new ComponentsFillers.ProgramFilesComponentsFiller(),
                                                            new ComponentsFillers.CommonAppDataComponentsFiller(),
                                                            new ComponentsFillers.LocalAppDataComponentsFiller(),
                                                            new BinariesFiller(),
                                                            new ShortCutsFiller(),
                                                            new PropertiesFiller(),
                                                            new RegValuesFiller(),
                                                            new ServicesFiller(),
                                                            new UIFiller(),
                                                            new ActionsFiller(),
                                                            new InstallExecuteSequenceFiller(),
                                                            new UpdateStrategyFiller(),
                                                            new LaunchConditionsFiller(),
                                                            new EulaFiller(),
                                                            new RemoveFileFiller()
                                                        };
    /// <summary>
    /// The fill all.
    /// </summary>
    /// <param name="project">
    /// The project.
    /// </param>
    public void FillAll(Project project)
    {
        // A filler that throws ends the loop with the project only partly filled, and the
        // exception reaches the caller of FillAll.
        foreach (var filler in _fillers)
        {
            filler.Fill(project);
        }
    }
}

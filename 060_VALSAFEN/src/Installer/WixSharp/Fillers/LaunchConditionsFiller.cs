#region Using Directives

using WixSharp;

#endregion

namespace VALSAFEN.Installer.WixSharp.Fillers;

/// <summary>
/// The launch conditions filler.
/// </summary>
public class LaunchConditionsFiller : IProjectFiller
{
    /// <summary>
    /// The fill.
    /// </summary>
    /// <param name="project">
    /// The project.
    /// </param>
    public void Fill(Project project)
    {
        // The registry value is read with a "#" prefix, so the condition requires that prefix
        // (the default "0" of a missing value has none) and compares it as a string. The message
        // takes its version from a separate constant, so the two must be changed together.
        project.LaunchConditions.Add(new LaunchCondition(
                                         string.Format("NETFRAMEWORKBUILD << \"#\" AND NETFRAMEWORKBUILD >= \"#{0}\"", 528040),
                                         string.Format("This application requires .NET Framework {0}. Please install the .NET Framework then run this installer again.", InstallerConstants.MinDotnetFrameworkVersion)));

        project.LaunchConditions.Add(new LaunchCondition(string.Format("WindowsBuild>={0}", 7601), 
                                                         "This application requires a newer version of Windows."));
    }
}

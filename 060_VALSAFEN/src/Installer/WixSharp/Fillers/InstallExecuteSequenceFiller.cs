#region Using Directives

using WixSharp;

#endregion

namespace VALSAFEN.Installer.WixSharp.Fillers;

/// <summary>
/// The install execute sequence filler.
/// </summary>
public class InstallExecuteSequenceFiller : IProjectFiller
{
    /// <summary>
    /// Fills prohect.
    /// </summary>
    /// <param name="project">
    /// The project.
    /// </param>
    public void Fill(Project project)
    {
    }
}

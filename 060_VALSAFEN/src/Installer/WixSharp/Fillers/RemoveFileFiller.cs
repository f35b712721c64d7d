/*
 * For x86 builds only, attaches RemoveFile.wxi to the application's folder under %ProgramFiles%
 * and RemoveFileFeatures.wxi to the default feature. It depends on the directory tree the
 * component fillers built earlier in ProjectFillers.
 */
#region Using Directives

using WixSharp;
using VALSAFEN.Installer.WixSharp.Tools;
using System.Linq;

#endregion

namespace VALSAFEN.Installer.WixSharp.Fillers;

/// <summary>
/// The remove file filler.
/// </summary>
public class RemoveFileFiller : IProjectFiller
{
    public void Fill(Project project)
    {
        if (project.Platform.GetValueOrDefault() == Platform.x86)
        {
            Dir rebrandedAppDir;

            if (RebrandConfiguration.I.DefaultInstallationDirectory.IsNullOrEmpty())
            {
                rebrandedAppDir = project.AllDirs.First(item => item.Name == @"%ProgramFiles%")
                                                .Dirs.First(item => item.Name == RebrandConfiguration.I.RebrandedAppName);
            }
            else
            {
                // With a custom default installation directory, the application folder sits one
                // level deeper, under the first subdirectory of %ProgramFiles%. In both branches,
                // First throws if the expected directory is missing.
                rebrandedAppDir = project.AllDirs.First(item => item.Name == @"%ProgramFiles%")
                                                .Dirs[0]
                                                .Dirs.First(item => item.Name == RebrandConfiguration.I.RebrandedAppName);
            }

            rebrandedAppDir.AddXmlInclude(Paths.GetIncludeItem("RemoveFile.wxi"));
            project.DefaultFeature.AddXmlInclude(Paths.GetIncludeItem("RemoveFileFeatures.wxi"));
        }
    }
}

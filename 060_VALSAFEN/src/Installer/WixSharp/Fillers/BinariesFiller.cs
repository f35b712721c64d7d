/*
 * Builds the list of helper binaries embedded in the MSI and stores it on the project. GetPaths
 * picks build outputs, adding the shell-extension tool and the backup tool only under the same
 * configuration settings ActionsFiller checks for their includes. GetBinaries derives a WiX id for
 * each path and signs the file through SignTool before wrapping it in a Binary. A file that fails
 * signing stops the build with an exception.
 */
#region Using Directives

using System.Collections.Generic;
using System.IO;
using System.Linq;
using VALSAFEN.Installer.WixSharp.Tools;
using WixSharp;

#endregion

namespace VALSAFEN.Installer.WixSharp.Fillers;

/// <summary>
/// The binaries filler.
/// </summary>
public class BinariesFiller : IProjectFiller
{
    /// <summary>
    /// The fill.
    /// </summary>
    /// <param name="project">
    /// The project.
    /// </param>
    public void Fill(Project project)
    {
        // The assignment replaces any binaries set earlier on the project rather than adding to
        // them.
        project.Binaries = GetBinaries();
    }

    /// <summary>
    /// The get binaries.
    /// </summary>
    /// <returns>
    /// The <see cref="Binary"/> array.
    /// </returns>
    public static Binary[] GetBinaries()
    {
        var result = new List<Binary>();

        foreach (var binFile in GetPaths())
        {
            var splitted = binFile.Split(';');
            var path = splitted[0];
            // An entry may carry an explicit id as "path;id". Without a ';', the id comes from the
            // file name, so a path ending in alphafs.dll yields "alphafs.dll".ToId().
            var id = splitted.Length == 2 ? splitted[1].ToId() : Path.GetFileName(path).ToId();

            // Signing happens here, while the project is being built, and only when SignTool
            // decides the file needs it.
            SignTool.SignFileAndCheck(binFile);

            result.Add(new Binary(id, path));
        }

        return result.ToArray();
    }

    private static IEnumerable<string> GetPaths()
    {
        var bins = new List<string>
                       {
                           Paths.GetBuildTarget("MsiCustomActions.dll"),
                           Paths.GetBuildTarget("MsiModifyLocalPackage.exe")
                       };

        if (RebrandConfiguration.I.PCConfig_CtxMenu_Enable)
        {
            bins.Add(Paths.GetBuildTarget("VALSAFEN.ShellExtTools.exe"));
        }

        if (RebrandConfiguration.I.PCConfig_BuildType == "VellaDor")
        {
            bins.Add(Paths.GetBuildTarget("VALSAFEN_BACKUP.exe"));
        }

        bins.Add(Paths.GetBuildTarget("alphafs.dll"));

        return bins;
    }
}

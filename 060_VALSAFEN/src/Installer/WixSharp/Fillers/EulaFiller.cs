/*
 * Sets the project's licence file. It uses either the TOS.rtf include item or a small generated
 * RTF whose only text points to the configured EULA URL.
 */
#region Using Directives

using System.IO;
using WixSharp;
using VALSAFEN.Installer.WixSharp.Tools;

#endregion

namespace VALSAFEN.Installer.WixSharp.Fillers;

/// <summary>
/// The eula serial filler.
/// </summary>
public class EulaFiller : IProjectFiller
{
    /// <summary>
    /// The fill.
    /// </summary>
    /// <param name="project">
    /// The project.
    /// </param>
    public void Fill(Project project)
    {
        if (RebrandConfiguration.I.WixUseTOS)
        {
            project.LicenceFile = Paths.GetIncludeItem("TOS.rtf");
        }
        else
        {
            // GetRandomFileName returns a bare name with no folder, so the RTF is written to the
            // current working directory.
            var tmpPath = Path.GetRandomFileName() + ".rtf";

            // The braces are doubled because F runs the text through string.Format, which turns {{
            // into { and replaces {0} with ISUrlEula.
            System.IO.File.WriteAllText(
                tmpPath,
                (@"{{\rtf1\ansi\ansicpg1251\deff0\nouicompat\deflang1049{{\fonttbl{{\f0\fnil\fcharset0 Calibri;}}}}" +
                @"{{\*\generator Riched20 10.0.14393}}\viewkind4\uc1 " +
                @"\pard\sa200\sl276\slmult1\f0\fs22\lang9 License agreement and privacy statement: {0}\par}}").F(RebrandConfiguration.I.ISUrlEula));

            project.LicenceFile = tmpPath;
        }
    }
}

using WixSharp;
using WixSharp.CommonTasks;
using VALSAFEN.Installer.WixSharp.Tools;
using System.Linq;

namespace VALSAFEN.Installer.WixSharp.Fillers
{
    /// <summary>
    /// Adds a desktop and a Start menu shortcut to vallelin.exe, only when the rebrand
    /// configuration asks for them.
    /// </summary>
    public class ShortCutsFiller : IProjectFiller
    {
        public void Fill(Project project)
        {
            if (RebrandConfiguration.I.CreateShortcuts)
            {
                // First() throws when vallelin.exe is missing from the first directory, which
                // fails the build instead of producing a package without shortcuts.
                var vallelin = WixExt.FindFiles(project.Dirs[0], "vallelin.exe").First();

                // Uses the feature of vallelin.exe, so the shortcut is installed and removed with
                // that file.
                var dekstopShortcut = new FileShortcut(
                    new Id("INSTALLDIR_SHORTCUT"),
                    vallelin.Feature,
                    RebrandConfiguration.I.RebrandedAppName,
                    "INSTALLDIR")
                {
                    IconFile = Paths.GetBuildImage("Desktop.ico")
                };

                vallelin.AddShortcut(dekstopShortcut);

                // The Start menu folder is named after the rebranded app, for example
                // "%ProgramMenu%\MyBackup".
                var programMenuShortcut = new FileShortcut(
                    new Id("VALSAFEN_PROGRAM_MENU_SHORTCUT"),
                    vallelin.Feature,
                    RebrandConfiguration.I.RebrandedAppName,
                    @"%ProgramMenu%\{0}".F(RebrandConfiguration.I.RebrandedAppName))
                {
                    IconFile = Paths.GetBuildImage("VALSAFENIco.ico")
                };

                vallelin.AddShortcut(programMenuShortcut);
            }
        }
    }
}

/*
 * Configures the shared component filler for a folder under %LocalAppData% named after the
 * rebranded app. The root is not the install directory, and the folder named after the app gets a
 * fixed Id. All three mask lists are empty, so which files are taken depends on how the filter
 * processor treats an empty list.
 */
using System.Linq;
using WixSharp;
using System.Collections.Generic;
using VALSAFEN.Installer.WixSharp.Tools;

namespace VALSAFEN.Installer.WixSharp.Fillers.ComponentsFillers
{
    public class LocalAppDataComponentsFiller : ComponentsFiller
    {
        public LocalAppDataComponentsFiller()
            : base(string.Empty)
        {
            string rebrandedName = RebrandConfiguration.I.RebrandedAppName;
            // Set here rather than passed to base because it needs the rebranded name from
            // configuration.
            InstallerRoot = @"%LocalAppData%\{0}".F(rebrandedName);
        }

        protected override Dir AddInstallerRoot(Project project)
        {
            Dir root = base.AddInstallerRoot(project);
            // First throws if the root has no direct child named after the app.
            root.Dirs.First(item => item.Name == RebrandConfiguration.I.RebrandedAppName).Id = @"DORBEVEX_LOCAL_APP_DATA";
            return root;
        }

        protected override bool IsInstallDir
        {
            get { return false; }
        }

        protected override IEnumerable<string> GetComponentIncludeMasks()
        {
            return new string[0];
        }

        protected override IEnumerable<string> GetComponentExcludeMasks()
        {
            return new string[0];
        }

        protected override IEnumerable<string> GetPermanentAttributesMasks()
        {
            return new string[0];
        }
    }
}

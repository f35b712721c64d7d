/*
 * Configures the shared component filler for one configuration folder under %CommonAppData%, named
 * after the rebranded app. Only files ending in config.conf are taken from the build output, with
 * nothing excluded and nothing marked permanent. The root is not the install directory, and the
 * folder named after the app gets a fixed Id.
 */
using WixSharp;
using System.Linq;
using System.Collections.Generic;
using VALSAFEN.Installer.WixSharp.Tools;

namespace VALSAFEN.Installer.WixSharp.Fillers.ComponentsFillers
{
    public class CommonAppDataComponentsFiller : ComponentsFiller
    {
        public CommonAppDataComponentsFiller()
            : base(string.Empty)
        {
            string rebrandedName = RebrandConfiguration.I.RebrandedAppName;
            // The base constructor gets an empty root because the path depends on the rebrand
            // configuration, so it is set here once that value is read.
            InstallerRoot = @"%CommonAppData%\{0}\Configuration".F(rebrandedName);
        }

        protected override Dir AddInstallerRoot(Project project)
        {
            Dir root = base.AddInstallerRoot(project);
            // Finds the child directory named after the app directly under the returned root and
            // gives it a fixed Id. First throws if no child has that name.
            root.Dirs.First(item => item.Name == RebrandConfiguration.I.RebrandedAppName).Id = @"DORBEVEX_COMMON_APP_DATA";
            return root;
        }

        protected override bool IsInstallDir
        {
            get { return false; }
        }

        protected override IEnumerable<string> GetComponentIncludeMasks()
        {
            return new List<string>
                {
                    "*config.conf"
                };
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

/*
 * Chooses the installer UI by project type. A plain Project gets the standard WixUI_Common dialogs
 * plus an include file that shows or hides the licence dialog. A ManagedProject instead gets
 * managed dialog sequences for install and for modify.
 */
using WixSharp;
using WixSharp.Forms;

namespace VALSAFEN.Installer.WixSharp.Fillers
{
    public class UIFiller : IProjectFiller
    {
        public void Fill(Project project)
        {
            var managedProject = project as ManagedProject;
            if (managedProject == null)
            {
                project.UI = WUI.WixUI_Common;

                // Exact, case-sensitive comparison. Any value other than "Yes" uses the include
                // with the licence dialog.
                if (RebrandConfiguration.I.HideLicenceAgreement == "Yes")
                {
                    project.AddXmlInclude(Paths.GetIncludeItem("MSIUINoLicense.wxi"));
                }
                else
                {
                    project.AddXmlInclude(Paths.GetIncludeItem("MSIUIWithLicense.wxi"));
                }
                return;
            }

            FillManagedUI(managedProject);
        }

        private void FillManagedUI(ManagedProject project)
        {
            project.ManagedUI = new ManagedUI();
            // Turns off WixSharp's check of the background image.
            project.ValidateBackgroundImage = false;

            // Order of dialogs for a fresh install.
            project.ManagedUI.InstallDialogs.Add(Dialogs.Welcome)
                                            .Add(Dialogs.Licence)
                                            .Add(Dialogs.InstallDir)
                                            .Add(Dialogs.Progress)
                                            .Add(Dialogs.Exit);

            // Order of dialogs when the product is already installed and is being changed.
            project.ManagedUI.ModifyDialogs.Add(Dialogs.MaintenanceType)
                                           .Add(Dialogs.Features)
                                           .Add(Dialogs.Progress)
                                           .Add(Dialogs.Exit);
        }
    }
}

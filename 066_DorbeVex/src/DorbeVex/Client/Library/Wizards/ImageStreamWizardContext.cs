using System.Collections.Generic;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Contracts.Pelnotia.ImageStream;

namespace DorbeVex.Client.Library.Wizards
{
    /// <summary>
    /// Context of the image stream (advanced folder) wizard: the signed-in account and its image
    /// stream settings (null when nothing is configured yet); the steps fill in the folders.
    /// </summary>
    public class ImageStreamWizardContext : IImageStreamWizardContext
    {
        public ImageStreamWizardContext(Account account, ImageStreamSettings settings)
        {
            Account = account;
            Settings = settings;
        }

        public Wizard Wizard { get; set; }

        public Account Account { get; private set; }

        public List<ImageStreamFolderUnit> Folders { get; set; }

        public ImageStreamFolderUnit SelectedFolder { get; set; }

        public ImageStreamSettings Settings { get; private set; }

        public void Dispose()
        {
        }
    }
}

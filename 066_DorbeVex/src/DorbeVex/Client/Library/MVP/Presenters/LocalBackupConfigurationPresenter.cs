using System.ComponentModel;
using System.Windows.Forms;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Settings;
using DorbeVex.Client.Library.MVP.Core;

namespace DorbeVex.Client.Library.MVP.Presenters
{
    /// <summary>
    /// The account's local backup choice: on or off and the destination folder
    /// (Account.IsLocalBackupOn, Account.LocalBackupDestinationFolder), offered only where the
    /// build enables local backup (Config.LocalBackupEnabled). A folder is needed while it is on.
    /// </summary>
    public class LocalBackupConfigurationPresenter : ILocalBackupConfigurationPresenter
    {
        private readonly Account account;
        private IView view;
        private bool isLocalBackupOn;
        private string destinationFolder;

        public LocalBackupConfigurationPresenter(Account account)
        {
            this.account = account;
            isLocalBackupOn = account.IsLocalBackupOn;
            destinationFolder = string.IsNullOrEmpty(account.LocalBackupDestinationFolder)
                ? ApplicationSettings.LocalBackupFolder
                : account.LocalBackupDestinationFolder;
        }

        public bool LocalBackupEnabled
        {
            get { return Config.Instance.LocalBackupEnabled; }
        }

        public bool IsLocalBackupOn
        {
            get { return isLocalBackupOn; }
            set { isLocalBackupOn = value; OnPropertyChanged(string.Empty); }
        }

        public string LocalBackupDestinationFolder
        {
            get { return destinationFolder; }
            set { destinationFolder = value; OnPropertyChanged(string.Empty); }
        }

        public bool CanEditLocalBackupFolder
        {
            get { return IsLocalBackupOn; }
        }

        public bool IsValid
        {
            get { return !IsLocalBackupOn || !string.IsNullOrEmpty(LocalBackupDestinationFolder); }
        }

        public void Save()
        {
            account.IsLocalBackupOn = IsLocalBackupOn;
            account.LocalBackupDestinationFolder = LocalBackupDestinationFolder;
            new AccountRepository(VALSAFEN.Client.Core.DB.DB.Config()).Save(account);
        }

        public void OnSelectFolderClicked()
        {
            using (var dialog = new FolderBrowserDialog { SelectedPath = LocalBackupDestinationFolder })
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                    LocalBackupDestinationFolder = dialog.SelectedPath;
            }
        }

        public void OnSelectNetFolderClicked(string defaultLogin = null)
        {
            OnSelectFolderClicked();
        }

        public void SetView(IView view)
        {
            this.view = view;
        }

        public IView GetView()
        {
            return view;
        }

        public string this[string columnName]
        {
            get { return columnName == nameof(LocalBackupDestinationFolder) && !IsValid ? "Choose a folder" : null; }
        }

        public string Error
        {
            get { return null; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Dispose()
        {
        }
    }
}

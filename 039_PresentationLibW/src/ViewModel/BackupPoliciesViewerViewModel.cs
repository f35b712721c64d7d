using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using VALSAFEN.Client.Core.Engines.Backup.PolicyAppliers;
using VALSAFEN.Contracts.Pelnotia.Policy;

namespace PresentationLibW.ViewModel
{
    /// <summary>
    /// The home page's backup policies page (BackupPoliciesViewerUc): the policies the server holds
    /// for the signed-in account, fetched again each time the page is opened or refreshed.
    /// </summary>
    public class BackupPoliciesViewerViewModel : NotificationObject
    {
        private readonly GenericHomePageViewModel _parentViewModel;

        public BackupPoliciesViewerViewModel(GenericHomePageViewModel parentViewModel)
        {
            _parentViewModel = parentViewModel;
            RefreshCommand = new DelegateCommand(Refresh);
        }

        public ObservableCollection<PolicyInfo> Policies { get; } = new ObservableCollection<PolicyInfo>();

        public ICommand RefreshCommand { get; }

        private void Refresh()
        {
            var policies = new BackupPoliciesApplier(_parentViewModel.Account).RequestRemotePolicy()?.NewPolicies;
            Policies.Clear();
            if (policies.AnySafe())
            {
                foreach (var policy in policies)
                    Policies.Add(policy);
            }
        }
    }
}

/*
 * A header control for the home page that sets the restore button tooltip and, on each DataContext
 * change, restyles the upgrade button according to the share of account space used. In design
 * mode, the typed DataContext reads null and the style update exits early, so no view model data
 * is touched.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using PresentationLibW.ViewModel;

namespace PresentationLibW.View
{
	public partial class HomePageHeaderUc : UserControl
	{
        public new GenericHomePageViewModel DataContext
        {
            get => Design.Mode ? null : (GenericHomePageViewModel)base.DataContext;
            set => base.DataContext = value;
        }

        public HomePageHeaderUc()
        {
            this.InitializeComponent();
            this.SetToolTips();
            this.DataContextChanged += this.HomePageHeaderUc_DataContextChanged;
        }


        private void HomePageHeaderUc_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateUsedSpaceControlsStyle(DataContext);
        }

        private void SetToolTips()
        {
            this.ButtonRestore.ToolTip = DorbeVex.Client.Library.Properties.Resources.WizardsHome_RecoverDescription;
        }

        private void UpdateUsedSpaceControlsStyle(GenericHomePageViewModel viewModel)
        {
            if (Design.Mode)
            {
                return;
            }

            // Skips the update when no view model is set or when the named controls are not yet
            // available.
            if (viewModel == null || this.UpgradeButton == null || this.ProgressUsedSpace == null)
                return;

            // For example, 90 used of 100 gives 90, which is at least 85 but under 100, so the
            // AlmostFull style applies.
            var usedSpacePercentage = viewModel.Account.UsedSpace * 100 / viewModel.Account.AccountSize;
            if (usedSpacePercentage >= 100)
            {
                // SetResourceReference looks the style up by key at run time, so a change to the
                // resource later also reaches the button.
                this.UpgradeButton.SetResourceReference(Button.StyleProperty, "UpgradeButtonStyleAccountFull");
            }
            else if (usedSpacePercentage >= 85)
            {
                this.UpgradeButton.SetResourceReference(Button.StyleProperty, "UpgradeButtonStyleAccountAlmostFull");
            }
            else
            {
                this.UpgradeButton.SetResourceReference(Button.StyleProperty, "UpgradeButtonStyleNormal");
            }
        }
    }
}

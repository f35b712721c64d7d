/*
 * Code-behind for an SSO sign-in control; its only logic opens the previous-logins menu when the
 * expand button is clicked.
 */
namespace PresentationLibW.UserControls {
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Controls.Primitives;
  using PresentationLibW.ViewModel;
  using VALSAFEN.Client.Core.Localization;

  /// <summary>
  /// Interaction logic for SsoAuth.xaml
  /// </summary>
  public partial class SsoAuth : UserControl {

    public SsoAuth() {
      InitializeComponent();
    }

    private void ExpandPrevLoginsSsoButton_OnClick(object sender, RoutedEventArgs e) {
      // The menu anchors to the login grid rather than the clicked button, and opens below it,
      // shifted 50 units right.
      this.SsoLoginsContextMenu.PlacementTarget = this.SsoLoginGrid;
      this.SsoLoginsContextMenu.Placement = PlacementMode.Bottom;
      this.SsoLoginsContextMenu.HorizontalOffset = 50;
      this.SsoLoginsContextMenu.IsOpen = true;
    }
  }
}

namespace PresentationLibW.UserControls {
  using System.Windows.Controls;

  /// <summary>
  /// Interaction logic for TotpAuth.xaml
  /// </summary>
  public partial class TotpAuth : UserControl {
    /// <summary>
    /// The code-behind only loads the XAML. The PIN box and both buttons are declared there.
    /// </summary>
    public TotpAuth() {
      this.InitializeComponent();
    }
  }
}

/*
 * Hosts the account type selection view model in a WPF window and closes the window when the view
 * model raises CloseRequested. The dialog result is true only when the supplied result is non-null
 * and confirmed.
 */
using System.Security.Cryptography;
using System.Windows;
using PresentationLibW.ViewModel.AccountTypeSelection;
using VALSAFEN.Client.Core.AccountManagement;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Secure.Container;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using VALSAFEN.SharedEverywhere;
using VALSAFEN.SharedEverywhere.Exceptions;
using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library;
using VALSAFEN.Client.Core.Secure;
using System.Security;
using System.Windows.Forms;
using PresentationLibW.Properties;

namespace PresentationLibW.View
{
   public partial class AccountTypeSelectionWindow : Window
   {
      public AccountTypeSelectionResult Result { get; private set; }

      public AccountTypeSelectionWindow(AccountTypeSelectionViewModel viewModel)
      {
         InitializeComponent();
         DataContext = viewModel;

         viewModel.CloseRequested += (_, result) =>
         {
            DialogResult = result?.Confirmed ?? false;
            Close();
         };

         // The window is the view model's lifetime owner: whatever way the window closes, the view
         // model is disposed once.
         Closed += (_, __) => viewModel.Dispose();
      }
   }
}

/*
 * Code-behind for a WPF home window that lists backup types and sizes its own height from a view
 * model and a footer provider. The constructor loads the icon, an optional banner with a fallback
 * image, the optional footer and the tooltips; when the footer is not shown, the base height
 * shrinks. Once a GenericHomePageViewModel becomes the DataContext, the view subscribes to its
 * property changes and to its VisibilityCalculated event, then resizes the window to fit the
 * visible backup sections. Resizing is skipped while the window is being dragged by its title. On
 * load the view either opens recovery for a given local backup file or runs first-run prompts as
 * WinForms dialogs on the UI synchronization context: a passphrase prompt for UltrasafeMax
 * accounts, or an offer to change the account type.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using PresentationLibW.Utils;
using PresentationLibW.ViewModel;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Secure;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.Core.ClientMessaging;
using DorbeVex.Client.Library.Core.User;
using DorbeVex.Client.Library.UI;
using DorbeVex.Common;
using DorbeVex.Common.Exceptions;
using Panel = System.Windows.Controls.Panel;
using Button = System.Windows.Controls.Button;
using WinForm = System.Windows.Forms;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using ElriVia = DorbeVex.Client.Library.UI.ElriVia;
using Account = DorbeVex.Client.Library.Core.User.Account;

namespace PresentationLibW
{
    /// <summary>
    /// Interaction logic for GenericHomePageView.xaml
    /// </summary>
    public partial class GenericHomePageView : IFrmWizardHomePage
    {
        /// <summary>
        /// Supplies the optional footer image and link; it is read once in SetFooter and again on
        /// each footer click.
        /// </summary>
        private readonly IHomePageFooterProvider footerProvider;

        /// <summary>
        /// Window height with no optional backup sections shown; ApplyBackupTypesVisibility adds
        /// section heights on top of it, and SetFooter lowers it when the footer is hidden.
        /// </summary>
        private double mainWindowNormalHeight = 455d;

        public GenericHomePageView(IHomePageFooterProvider footerProvider)
        {
            this.footerProvider = footerProvider;
            InitializeComponent();

            IconImage.Source = ImageUtils.ToImageSource(ImageResource.ApplicationIcon.ToBitmap());
            ContextMenuService.SetPlacement(ContextMenuLabel, PlacementMode.Bottom);
			// The banner, the footer and the tooltips are set after InitializeComponent because
			// they write to the named XAML elements it creates.
			SetBanner();
            SetFooter();
            SetToolTips();
        }

		private void SetBanner()
		{
			// With no configured banner image the XAML default is kept, and the built-in fallback
			// is not tried.
			if (ApplicationSettings.HomePageBannerImage() == null) return;
			
			ImageSource source = null;
			try
			{
				source = ImageUtils.ToImageSource(ApplicationSettings.HomePageBannerImage());
			}
			catch (Exception e)
			{
				SysLog.Error(e);
				// If the configured image cannot be converted, the built-in banner resource is
				// tried; if that also fails, source stays null and the XAML image is left
				// unchanged.
				try
				{
					source = ImageUtils.ToImageSource(ImageResource.HomePageBanner);
				}
				catch (Exception re)
				{
					SysLog.Error(re);
				}
			}
			if (source != null)
			{
				HomePageBannerImage.Source = source;
			}
		}
        
        private void SetFooter()
        {
            bool layerLoaded = false;
            // The footer is shown only when the provider is enabled, supplies an image and that
            // image converts without error.
            if (footerProvider.Enabled && footerProvider.FooterImage != null)
            {
                try
                {
                    ImageSource source = ImageUtils.ToImageSource(footerProvider.FooterImage);                    
                    FooterImage.Source = source;
                    FooterImage.Visibility = Visibility.Visible;
                    // Z-index 50 puts the footer image above its siblings in the same panel.
                    FooterImage.SetValue(Panel.ZIndexProperty, 50);
                    layerLoaded = true;
                }
                catch (Exception e)
                {
                    SysLog.Warn(e);
                }
            }            
            // Each run subtracts from the stored base height, so this runs once, from the
            // constructor; with a 40-unit footer grid the base drops from 455 to 408.
            if (!footerProvider.Enabled || !layerLoaded)
            {
                this.mainWindowNormalHeight -= FooterGrid.Height + 7;
                this.Height = mainWindowNormalHeight;
                FooterGrid.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Reports the view model's Recreate flag, or false while no GenericHomePageViewModel is
        /// bound.
        /// </summary>
        public bool Recreate
        {
            get
            {
                var model = this.DataContext as GenericHomePageViewModel;
                if (model == null)
                {
                    return false;
                }
                return model.Recreate;                       
            }
        }

        private void SetToolTips()
        {
			ButtonRestore.ToolTip = DorbeVex.Common.Resources.WizardsHome_RecoverDescription;
			RunBackupFileFolderButton.ToolTip = DorbeVex.Common.Resources.WizardsHome_RunFileFolderBackup;
			ButtonConfigureFileFolder.ToolTip = DorbeVex.Common.Resources.WizardsHome_ConfigFileFolderBackup;
			ButtonConfigureFileFolderLarge.ToolTip = DorbeVex.Common.Resources.WizardsHome_ConfigFileFolderBackup;
			RunBackupImageStreamButton.ToolTip = DorbeVex.Common.Resources.WizardsHome_RunImageStreamBackup;
            ButtonConfigureImageStream.ToolTip = DorbeVex.Common.Resources.WizardsHome_ConfigImageStreamBackup;
			ButtonConfigureImageStreamLarge.ToolTip = DorbeVex.Common.Resources.WizardsHome_ConfigImageStreamBackup;
			RunBackupExchangeButton.ToolTip = DorbeVex.Common.Resources.WizardsHome_RunExchangeBackup;
            ButtonConfigureExchange.ToolTip = DorbeVex.Common.Resources.WizardsHome_ExchangeDescription;
			ButtonConfigureExchangeLarge.ToolTip = DorbeVex.Common.Resources.WizardsHome_ExchangeDescription;
			RunBackupSqlButton.ToolTip = DorbeVex.Common.Resources.WizardsHome_RunSqlBackup;
            ButtonConfigureSql.ToolTip = DorbeVex.Common.Resources.WizardsHome_MsSqlDescription;
			ButtonConfigureSqlLarge.ToolTip = DorbeVex.Common.Resources.WizardsHome_MsSqlDescription;
			RunLocalBackupButton.ToolTip = DorbeVex.Common.Resources.WizardsHome_LocalBackupNow;
            ButtonConfigureLocal.ToolTip = DorbeVex.Common.Resources.WizardsHome_LocalBackupSetup;
            RestoreLocalButton.ToolTip = DorbeVex.Common.Resources.WizardsHome_LocalRecoverDescription;
            ButtonUnderscore.ToolTip = DorbeVex.Common.Resources.WizardsHome_Minimize;
            ButtonClose.ToolTip = DorbeVex.Common.Resources.WizardsHome_Exit;
            ShowHildeLocalBackupHyperlink.ToolTip = DorbeVex.Common.Resources.WizardsHome_ShowHideLocalBackup;
            ViewLogsMenuItem.ToolTip = DorbeVex.Common.Resources.WizardsHome_DisplayLogs;
			ContextMenuLabel.ToolTip = DorbeVex.Common.Resources.WizardsHome_Menu;
		}


        /// <summary>
        /// Set when a title drag begins and cleared by OnMouseMove once the left button is
        /// released; while it is set, the height is not recomputed.
        /// </summary>
        private bool WindowMovingStarted { get; set; }

        /// <summary>
        /// Wires the view to a newly bound view model: property subscriptions, the upgrade button
        /// style, resizing on VisibilityCalculated, an immediate resize and closing on
        /// RequestClose.
        /// </summary>
        private void MainWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var model = this.DataContext as GenericHomePageViewModel;
            if (model == null)
            {
                return;
            }
            PropertiesUtils.SubscribeTo(model, vm => vm.IsLogout, this.OnIsLogoutChanged);
            PropertiesUtils.SubscribeTo(model, vm => vm.GoToClassicView, this.OnGotoClassicViewChanged);
            UpdateUsedSpaceControlsStyle(model);
            model.VisibilityCalculated += ApplyBackupTypesVisibility;
            // Runs once right away so the height matches the current visibility flags without
            // waiting for the first VisibilityCalculated event.
            ApplyBackupTypesVisibility(null, EventArgs.Empty);
            model.RequestClose += (o, args) => Close();
        }

        /// <summary>
        /// Sets the window height from the view model's visibility flags, unless a drag is in
        /// progress.
        /// </summary>
        private void ApplyBackupTypesVisibility(object sender, EventArgs e)
        {
            if (!WindowMovingStarted)
            {
                var model = this.DataContext as GenericHomePageViewModel;
                if (model == null)
                {
                    return;
                }

                // Each visible section adds 78; if local backup is unavailable, 32 is taken off.
                // For example, Exchange and SQL visible with local backup unavailable and hidden
                // gives 78 + 78 - 32 = 124, so the height becomes 455 + 124 = 579 when the footer
                // is shown.
                int sectionsHeight = (model.ExchangeBackupVisible ? 78 : 0) +
                        (model.ImageStreamBackupVisible ? 78 : 0) +
                        (model.MsSqlBackupVisible ? 78 : 0) -
                        (model.LocalBackupAvailable ? 0 : 32) +
                        (model.LocalBackupVisible ? 78 : 0);

                this.Height = mainWindowNormalHeight + sectionsHeight;
            }
        }
        
        /// <summary>
        /// Chooses the upgrade button style from the percentage of account space in use; the method
        /// does nothing if either control has not been created yet.
        /// </summary>
        private void UpdateUsedSpaceControlsStyle(GenericHomePageViewModel viewModel)
        {
            if (UpgradeButton == null || ProgressUsedSpace == null)
            {
                return;
            }
            // With 90 used out of 100, the percentage is 90, which selects the almost-full style;
            // 100 or more selects the full style, and anything below 85 keeps the normal style.
            var percentage = viewModel.Account.UsedSpace * 100 / viewModel.Account.AccountSize;
            if (percentage >= 100)
            {
                UpgradeButton.SetResourceReference(FrameworkElement.StyleProperty, "UpgradeButtonStyleAccountFull");
                return;
            }
            if (percentage >= 85)
            {
                UpgradeButton.SetResourceReference(FrameworkElement.StyleProperty, "UpgradeButtonStyleAccountAlmostFull");
                return;
            }
            UpgradeButton.SetResourceReference(FrameworkElement.StyleProperty, "UpgradeButtonStyleNormal");            
        }

        /// <summary>
        /// Copies the view model's GoToClassicView flag onto this view's public property whenever
        /// it changes.
        /// </summary>
        private void OnGotoClassicViewChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var model = this.DataContext as GenericHomePageViewModel;
            if (model != null)
            {
                this.GoToClassicView = model.GoToClassicView;
            }
        }
        
        public void Dispose(bool disposing)
        {

        }

        /// <summary>
        /// Hides Window.Icon behind a System.Drawing.Icon property; only the setter carries data,
        /// converting the WinForms icon into a WPF image for the base Icon, and the getter returns
        /// null.
        /// </summary>
        public new System.Drawing.Icon Icon
        {
            get
            {
                return null;
            }
            set
            {
                base.Icon = ImageUtils.ToImageSourceWithMemoryStream(value);
            }
        }

        public string LocalBackupFile { get; set; }

        /// <summary>
        /// Exposes the window Title under the name Text.
        /// </summary>
        public string Text
        {
            get
            {
                return this.Title;
            }
            set
            {
                this.Title = value;
            }
        }

        public bool ForceShowExchange { get; set; }

        public bool IsLogout { get; set; }

        public bool GoToClassicView { get; set; }

        /// <summary>
        /// Mirrors the view model's IsLogout flag onto this view's public property when it changes.
        /// </summary>
        private void OnIsLogoutChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            GenericHomePageViewModel model = this.DataContext as GenericHomePageViewModel;
            this.IsLogout = model.IsLogout;
        }

        /// <summary>
        /// DragMove returns only after the mouse button is released, so the flag stays set for the
        /// whole drag and suppresses height changes during it.
        /// </summary>
        private void TitleMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                WindowMovingStarted = true;
                this.MainWindow.DragMove();
                e.Handled = true;
            }
        }

        private void UsernameContextMenuOpened(object sender, RoutedEventArgs e)
        {
            ContextMenuService.SetPlacement(this.ContextMenuLabel, PlacementMode.Bottom);
        }

        /// <summary>
        /// When no drag is in progress, a mouse-up recomputes the height; after a drag, OnMouseMove
        /// does this instead.
        /// </summary>
        private void OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!WindowMovingStarted)
            {
                WindowMovingStarted = false;
                ApplyBackupTypesVisibility(this, EventArgs.Empty);
            }
        }

        private void OnLocationChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Any mouse move with the left button up ends drag mode and applies the height that was
        /// held back during the drag.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Released)
            {
                this.WindowMovingStarted = false;
                ApplyBackupTypesVisibility(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Opens the footer link through the shell with Process.Start; any failure to launch it is
        /// ignored, so the click then does nothing.
        /// </summary>
        private void OnFooterClick(object sender, RoutedEventArgs e)
        {
            if (this.footerProvider != null &&
                !string.IsNullOrEmpty(this.footerProvider.FooterLink))
            {
                try
                {
                    System.Diagnostics.Process.Start(this.footerProvider.FooterLink);
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Opens the user-name menu directly below its label.
        /// </summary>
        private void OnUsernameClicked(object sender, RoutedEventArgs e)
        {
            UserNameContextMenu.PlacementTarget = ContextMenuLabel;
            UserNameContextMenu.Placement = PlacementMode.Bottom;
            UserNameContextMenu.IsOpen = true;
        }

        private void ButtonUnderscore_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Shows the local backup menu under its button; if that menu does not end up Visible, it
        /// is closed again and the local backup starts at once through the view model.
        /// </summary>
        private void RunLocalBackupButton_Click(object sender, RoutedEventArgs e)
        {
            // A click while the menu is already open does nothing, so the menu is not reopened.
            if (LocalBackupsContextMenu.IsOpen)
            {
                return;
            }
            var button = sender as Button;
            if (button == null)
            {
                return;
            }
            LocalBackupsContextMenu.PlacementTarget = RunLocalBackupButton;
            LocalBackupsContextMenu.Placement = PlacementMode.Bottom;
            LocalBackupsContextMenu.IsOpen = true;
            if (LocalBackupsContextMenu.Visibility == Visibility.Visible)
            {
                return;
            }
            if (LocalBackupsContextMenu.IsOpen)
            {
                LocalBackupsContextMenu.IsOpen = false;
            }
            var model = this.DataContext as GenericHomePageViewModel;
            if (model != null)
            {
                model.LocalBackupViewModel.StartBackupCommand.Execute();
            }
        }
        

        #region WPF-WinForms Ineroperability

        /// <summary>
        /// Mirrors the window's visibility changes through Hide and Show, and notifies the view
        /// model with ViewShown once the window is loaded and becomes visible.
        /// </summary>
        private void MainWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == false)
            {
                Hide();
            }
            else
            {
                Show();
                if (!this.IsLoaded) return;
                var model = this.DataContext as GenericHomePageViewModel;
                if (model == null)
                {
                    return;
                }
                model.ViewShown();
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// A preset LocalBackupFile makes loading open the recovery wizard for that file, and the
        /// first-run prompts are skipped.
        /// </summary>
        private void GenericHomePageView_OnLoaded(object sender, RoutedEventArgs e)
        {
            var model = this.DataContext as GenericHomePageViewModel;
            if (model == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(this.LocalBackupFile))
            {
                model.LocalBackupViewModel.RecoveryWizardCommand.Execute(this.LocalBackupFile);
            }
            else
            {
                model.ViewShown();
                // UltrasafeMax accounts are asked for a passphrase only while none is stored;
                // other accounts are offered a type change once, unless the build settings hide
                // it.
                if (model.Account.SecurityType == SecurityType.UltrasafeMax)
                {
                    if (String.IsNullOrEmpty(model.Account.PassPhraseEncrypted))
                    {
                        //Display passphrase prompt dialog
                        PromptForPassPhrase(model.Account);
                    }
                }
                else if (!model.Account.AlreadyAskedToChangeAccount && !BuildSettings.HideChangeAccountType)
                {
                    PromptForAccountType(model.Account);
                }
            }
        }


        /// <summary>
        /// Scheduled on the current synchronization context, so the loop runs on the UI thread
        /// after OnLoaded returns.
        /// </summary>
        private void PromptForPassPhrase(Account account)
        {
            System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    LocalizationManager.SetAppCultureToCurrentThread();
                    // Repeats until a passphrase passes verification and is saved; a failed
                    // verification shows the error and prompts again, and Cancel leaves without
                    // storing anything.
                    while (String.IsNullOrEmpty(account.PassPhraseEncrypted))
                    {
                        using (var frmPassPhrase = new FrmUltrasafeMaxPassPhrase())
                        {
                            frmPassPhrase.Icon = ImageResource.ApplicationIcon;
                            frmPassPhrase.StartPosition = WinForm.FormStartPosition.CenterParent;
                            if (WinForm.DialogResult.OK == frmPassPhrase.ShowDialog())
                            {
                                // The typed passphrase is protected before verification, and the
                                // protected form is what gets stored on the account.
                                var encryptGnuPgPwd = ProtectString.Protect(frmPassPhrase.PassPhrase);
                                try
                                {
                                    account.VerifyPassphrase(encryptGnuPgPwd);
                                    account.PassPhraseEncrypted = encryptGnuPgPwd;
                                    Global.AccountRepository.Save(account);
                                    break;
                                }
                                catch (Exception exception)
                                {
                                    ElriVia.Show(null, exception.AllMessages(), ElriViaButtons.Ok, MessageBoxIcon.Error);
                                }
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }, System.Threading.CancellationToken.None, System.Threading.Tasks.TaskCreationOptions.None, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Offers the account type change only if the account has no backed-up files; the server
        /// check runs as a task, and the dialog runs in a continuation on the UI synchronization
        /// context.
        /// </summary>
        private void PromptForAccountType(Account account)
        {
            System.Threading.Tasks.Task.Factory.StartNew(() => account.BackupServer.HasBackedUpFiles(CancellationToken.None))
                .ContinueWith((t) =>
                    {
                        // A faulted check shows nothing; reading t.Result on a faulted task would
                        // throw.
                        if (t.Exception != null)
                        {
                            return;
                        }

                        if (t.Result == false)
                        {
                            LocalizationManager.SetAppCultureToCurrentThread();
                            using (var accountTypeForm = new FrmChangeAccountTypeDialog(account.SecurityType))
                            {
                                accountTypeForm.Icon = ImageResource.ApplicationIcon;
                                accountTypeForm.StartPosition = WinForm.FormStartPosition.CenterParent;
                                if (accountTypeForm.ShowDialog() == WinForm.DialogResult.OK)
                                {
                                    var passPhrase = accountTypeForm.PassPhrase;
                                    try
                                    {
                                        // The account is saved only after the type change
                                        // succeeds; a VALSAFENException shows its own message, and
                                        // any other error shows a generic message.
                                        account.ChangeAccountType(accountTypeForm.NewSecurityType, passPhrase);
                                        Global.AccountRepository.Save(account);
                                    }
                                    catch (VALSAFEN.Client.Core.Exceptions.VALSAFENException exception)
                                    {
                                        ElriVia.Show(null, exception.Message, ElriViaButtons.Ok, MessageBoxIcon.Error);
                                    }
                                    catch
                                    {
                                        ElriVia.Show(null, DorbeVex.Common.Resources.GenericHomePageView_PromptForAccountType_Account_type_changing_caused_an_error_, ElriViaButtons.Ok, MessageBoxIcon.Error);
                                    }
                                }
                            }
                        }
                    }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());

            // Set as soon as the check is started, before it finishes and whatever the user
            // chooses.
            account.AlreadyAskedToChangeAccount = true;
        }
        #endregion

        /// <summary>
        /// Resets the menu's placement to below its target each time it opens.
        /// </summary>
        private void LocalBackupMenuOpened(object sender, RoutedEventArgs e)
        {
            this.LocalBackupsContextMenu.Placement = PlacementMode.Bottom;
        }
    }
}

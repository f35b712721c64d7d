/*
 * A WPF window that hosts the wizard home page and swaps its central area between WPF user
 * controls (WpfPageContainer) and a hosted Windows Forms control (WinFormsPageContainer). The
 * constructor fills the XAML elements (icon, banner, footer, tooltips) and then listens for
 * DataContext changes, so that PropertyChanged on each newly assigned view model can drive page
 * switches through CurrentPage. Public navigation methods tell the view model first and then place
 * the matching content. GoToHomePage clears both containers and disposes any hosted Windows Forms
 * control. The mouse handlers let the title area drag the window, and the visibility, load and
 * close events are passed on to the view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Windows.Forms;
using System.Windows.Forms.Integration;

using PresentationLibW.ViewModel;
using PresentationLibW.Utils;
using DorbeVex.Client.Library.UI;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Media;
using Global = VALSAFEN.Client.Core.Global;
using DorbeVex.Client.Library.Core.ClientMessaging;
using ImageResource = DorbeVex.Client.Library.ImageResource;
using StartupModes = DorbeVex.Client.Library.StartupModes;

namespace PresentationLibW.View
{
	public partial class GenericHomePageView : Window, IFrmWizardHomePage
	{

        /// <summary>
        /// Supplies the enabled flag, footer image and link; SetFooter and OnFooterClick read it,
        /// and it is assigned before InitializeComponent so both can rely on it.
        /// </summary>
        private readonly IHomePageFooterProvider _footerProvider;
        
        public GenericHomePageView(IHomePageFooterProvider footerProvider)
        {
            this._footerProvider = footerProvider;
            // Must run before the setup calls below, because they write to named XAML elements
            // such as IconImage, HomePageBannerImage and FooterGrid.
            this.InitializeComponent();
            try
            {
                // The memory stream conversion below is a second attempt; if it also throws, the
                // error is logged and construction continues with no icon rather than failing.
                ImageUtils.SetSource(IconImage, ImageResource.ApplicationIcon);
            }
            catch (Exception)
            {
                // try to convert with memory stream
                try
                {
                    IconImage.Source = ImageUtils.ToImageSourceWithMemoryStream(ImageResource.ApplicationIcon);
                }
                catch(Exception ex)
                {
                    SysLog.Error(ex,
						"Cannot convert ApplicationIcon to the ImageSource. Will show HomePage Window without window icon.");
                }
            }
            this.SetBanner();
            this.SetFooter();
            this.SetToolTips();
            // Page switching depends on this: the handler attaches to PropertyChanged of each
            // non-null view model assigned after this point.
            this.DataContextChanged += this.GenericHomePageView_DataContextChanged;
        }

        /// <summary>
        /// Hides the base property with a typed cast, so reading it throws InvalidCastException if
        /// a different type was set through base.DataContext.
        /// </summary>
        public new GenericHomePageViewModel DataContext
        {
            get => (GenericHomePageViewModel)base.DataContext;
            set => base.DataContext = value;
        }

        /// <summary>
        /// Set when a drag starts on the title and cleared by OnMouseMove once the left button is
        /// no longer pressed.
        /// </summary>
        private bool WindowMovingStarted { get; set; }

        /// <summary>
        /// The CurrentPage handler does nothing for WelcomePage, so this method places the view
        /// itself; the view model is switched first so the new view binds to WelcomePageViewModel
        /// as it stands after that call.
        /// </summary>
        public void GoToWelcomePage(Action<StartupModes> completed)
        {
            DataContext.GoToWelcomePage(completed);
            var view = new WelcomePageView { DataContext = DataContext.WelcomePageViewModel,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch, VerticalAlignment = System.Windows.VerticalAlignment.Stretch };
            this.WpfPageContainer.Content = view;
        }
        /// <summary>
        /// Reached when CurrentPage becomes BaremetalConfig; a fresh view model wrapping the home
        /// view model is built on every visit.
        /// </summary>
        private void GoToBaremetalConfigPage()
        {
            var view = new BaremetalConfigUc { DataContext = new BaremetalConfigViewModel(DataContext),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch, VerticalAlignment = System.Windows.VerticalAlignment.Stretch };
            this.WpfPageContainer.Content = view;
        }

        /// <summary>
        /// Clears both containers so neither a WPF page nor a Windows Forms control stays visible
        /// over the home content.
        /// </summary>
        public void GoToHomePage()
        {
            DataContext.GoToHomePage();
            this.WpfPageContainer.Content = null;
            var content = WinFormsPageContainer.Child;
            if(content != null)
            {
                WinFormsPageContainer.Child = null;
                // The control is detached from the host before it is disposed, so the host never
                // holds a disposed child.
                content.Dispose();
            }
        }

        /// <summary>
        /// Forwards to the view model; it reads false and ignores writes while no view model is
        /// set.
        /// </summary>
        public Boolean Recreate
        {
            get => DataContext != null && DataContext.Recreate;
            set { if (DataContext != null) DataContext.Recreate = value; }
        }

        public new Icon Icon
        {
            get => null;
            // Converts the Windows Forms Icon into an ImageSource, because the WPF window icon
            // accepts only that type.
            set => base.Icon = value.ToImageSourceWithMemoryStream();
        }

        public String LocalBackupFile { get; set; }
        /// <summary>
        /// Maps the Form-style Text onto the WPF window Title.
        /// </summary>
        public new String Text { get => Title; set => Title = value; }
        public Boolean ForceShowExchange { get; set; }
        public Boolean IsLogout { get; set; }
        public bool GoToClassicView { get; set; }

        /// <summary>
        /// A Form is turned into a borderless, docked, visible child first, because a top-level
        /// Form cannot be placed inside a host control.
        /// </summary>
        public void SetWindowsFormsContent(System.Windows.Forms.Control control)
        {
            if (control is Form winFormsForm)
            {
                winFormsForm.TopLevel = false;
                winFormsForm.FormBorderStyle = FormBorderStyle.None;
                winFormsForm.Dock = DockStyle.Fill;
                winFormsForm.Visible = true;
                // Closing the embedded form disposes it and returns to the home page, which also
                // clears the host's child.
                winFormsForm.FormClosed += (sender, e) =>
                {
                    winFormsForm.Dispose();
                    this.GoToHomePage();
                };
            }
            this.WinFormsPageContainer.Child = control;
            // The host takes the control's preferred height, for example a form preferring 400
            // pixels makes the host 400 high.
            this.WinFormsPageContainer.Height = control.PreferredSize.Height;
            // The view model is told last; its WinFormsHost case in dataContext_PropertyChanged
            // does nothing, so the content must already be in place.
            this.DataContext.GoToWinFormsHost();
        }

        private void GenericHomePageView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext != null)
                DataContext.PropertyChanged += dataContext_PropertyChanged;
        }

        private void dataContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to CurrentPage switch the view; the welcome page and the Windows Forms
            // host get their content from their callers. Any value not listed throws.
            if(e.PropertyName == "CurrentPage")
            {
                switch(this.DataContext.CurrentPage)
                {
                    case HomePageModes.WelcomePage:
                        break;
                    case HomePageModes.HomePage:
                        this.GoToHomePage();
                        break;
                    case HomePageModes.WinFormsHost:
                        break;
                    case HomePageModes.BaremetalConfig:
                        this.GoToBaremetalConfigPage();
                        break;
                    case HomePageModes.BackupPoliciesViewer:
                        // A new control is created each time the page is entered, bound to the
                        // view model's existing BackupPoliciesViewerViewModel.
                        this.WpfPageContainer.Content = new BackupPoliciesViewerUc { DataContext = DataContext.BackupPoliciesViewerViewModel };
                        break;
                    default:
                        throw new InvalidEnumArgumentException();
                }
            }
        }

        private void SetBanner()
        {
            // With no rebranded banner, the image keeps whatever source the XAML gives it.
            if(Global.RebrandingHolder.HomePageBannerImage() == null)
                return;
            ImageSource imgSrc = null;
            try
            {
                imgSrc = Global.RebrandingHolder.HomePageBannerImage().ToImageSource();
            }
            catch(Exception ex)
            {
                SysLog.Error(ex);
                try
                {
                    imgSrc = Global.RebrandingHolder.HomePageBannerImage().ToImageSource();
                }
                catch(Exception ex2)
                {
                    SysLog.Error(ex2);
                }
            }
            // The source is replaced only when a conversion succeeded, so failures leave the XAML
            // default.
            if(imgSrc != null)
                this.HomePageBannerImage.Source = imgSrc;
        }


        /// <summary>
        /// The footer shows only when the provider is enabled and its image converts; in every
        /// other case FooterGrid is collapsed.
        /// </summary>
        private void SetFooter()
        {
            var footerSet = false;
            if(this._footerProvider.Enabled && this._footerProvider.FooterImage != null)
            {
                try
                {
                    var imgSrc = this._footerProvider.FooterImage.ToImageSource();
                    this.FooterImage.Source = imgSrc;
                    this.FooterImage.Visibility = Visibility.Visible;
                    // Z-index 50 draws the footer image above panel siblings with a lower z-index.
                    this.FooterImage.SetValue(System.Windows.Controls.Panel.ZIndexProperty, 50);
                    footerSet = true;
                }
                catch(Exception ex)
                {
                    SysLog.Warn(ex);
                }
            }
            if(!this._footerProvider.Enabled || !footerSet)
                this.FooterGrid.Visibility = Visibility.Collapsed;
        }

        private void SetToolTips()
        {
            ButtonUnderscore.ToolTip = DorbeVex.Client.Library.Properties.Resources.WizardsHome_Minimize;
            ViewLogsMenuItem.ToolTip = DorbeVex.Client.Library.Properties.Resources.WizardsHome_DisplayLogs;
            ContextMenuLabel.ToolTip = DorbeVex.Client.Library.Properties.Resources.WizardsHome_Menu;
        }

        /// <summary>
        /// Mirrors the view model's IsLogout and GoToClassicView into this window's own properties,
        /// where callers holding the window can read them.
        /// </summary>
        private void MainWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = DataContext;
            if (viewModel == null) return;

            viewModel.SubscribeTo(vm => vm.IsLogout, OnIsLogoutChanged);
            viewModel.SubscribeTo(vm => vm.GoToClassicView, OnGotoClassicViewChanged);
        }

        private void OnGotoClassicViewChanged(object sender, PropertyChangedEventArgs e)
        {
            var viewModel = DataContext;
            if (viewModel == null) return;
            GoToClassicView = viewModel.GoToClassicView;
        }

        public void Dispose(bool disposing)
        {
        }

        private void OnIsLogoutChanged(object sender, PropertyChangedEventArgs e)
        {
            var vm = DataContext;
            IsLogout = vm.IsLogout;
        }

        /// <summary>
        /// DragMove runs until the button is released; marking the event handled stops it from
        /// routing to parent elements.
        /// </summary>
        private void TitleMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                WindowMovingStarted = true;
                MainWindow.DragMove();
                e.Handled = true;
            }
        }

        private void OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!WindowMovingStarted)
            {
                WindowMovingStarted = false;
            }
        }

        private void OnMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                WindowMovingStarted = false;
            }
        }

        /// <summary>
        /// Any exception from starting the link is swallowed, so a bad link does nothing instead of
        /// crashing the window.
        /// </summary>
        private void OnFooterClick(object sender, RoutedEventArgs e)
        {
            if(this._footerProvider != null && !String.IsNullOrEmpty(this._footerProvider.FooterLink))
            {
                try
                {
                    System.Diagnostics.Process.Start(this._footerProvider.FooterLink);
                }
                catch(Exception)
                {
                }
            }
        }

        private void ButtonUnderscore_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// When hidden, it returns early; before Loaded it also skips ViewShown, since
        /// GenericHomePageView_OnLoaded makes that first call.
        /// </summary>
        private void MainWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue)
            {
                Hide();
                return;
            }

            if (!IsLoaded)
            {
                return;
            }
            
            var viewModel = DataContext;
            viewModel?.ViewShown();
        }

        private void GenericHomePageView_OnLoaded(object sender, RoutedEventArgs e)
        {
            DataContext?.ViewShown();
        }

        /// <summary>
        /// Passes a null parameter to the view model's close command once the window has closed.
        /// </summary>
        private void MainWindow_Closed(object sender, EventArgs e)
        {
            DataContext?.WindowClosingCommand.Execute(null);
        }
    }
}

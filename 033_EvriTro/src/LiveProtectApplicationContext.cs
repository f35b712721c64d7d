/*
 * Shows a system tray icon whose menu either starts an executable found beside this application or
 * exits it. The constructor fills the menu first, then creates the icon with that menu and a
 * tooltip cut to fit a length limit. It then loads the icon image. The icon is shown only when the
 * tray UI build setting is on and silent mode is off.
 */
namespace EvriTro {
   using System ;
   using System.Diagnostics ;
   using System.Drawing ;
   using System.IO ;
   using System.Windows.Forms ;

   using Operations ;
   using Operations.Logger ;
   using VALSAFEN.Client.Core ;
   using VALSAFEN.Client.Core.Settings ;
   using DorbeVex.Client.Library.Properties ;
   using DorbeVex.Client.Library.UI ;
   using static VALSAFEN.Client.Core.Global ;

   public class LiveProtectApplicationContext : ApplicationContext, ILogged {
      // To limit length of tray icon tooltip
      public const string AppNameEllipsesText = "…" ;
      public const int    TrayIconLengthLimit = 64 ;
      public const int    ExtraTrayTextCharsCount = 2 ; // space + 1char length diff between "…" and "..." texts

      /// <inheritdoc />
      public ILog Log { get; } = Context.I.LogManager.GetLog<LiveProtectApplicationContext>() ;

      public LiveProtectApplicationContext() {
         // Adds the items and their click handlers to _cmMenu before the NotifyIcon below is given
         // that menu.
         InitializeComponent() ;

         _trayIcon = new NotifyIcon() {
            Text        = GetTrayIconText(RebrandingHolder.ApplicationCaptionBranded, Resources.LiveProtect_Name),
            ContextMenu = _cmMenu,
            Visible     = BuildSettings.TrayUIEnabled && !Global.IsSilentMode,
         } ;

         UpdateIcon() ;
      }

      public static string GetTrayIconText(string appName, string liveProtectName) {
         // Suffix, one space and one ellipsis must fit in 64. With a 70-character appName and a
         // 10-character suffix: 70+10+2=82>64, so appName keeps 64-10-2-1=51 characters plus "…",
         // and the result is 51+1+1+10=63 characters.
         if ( appName.Length + liveProtectName.Length + ExtraTrayTextCharsCount > TrayIconLengthLimit ) {
            appName = appName.Substring( 0,
                                         TrayIconLengthLimit - liveProtectName.Length -
                                         ExtraTrayTextCharsCount - AppNameEllipsesText.Length ) + AppNameEllipsesText ;
         }

         return appName + " " + liveProtectName ;
      }

      /// <summary> Обновление иконки в трее </summary>
      private void UpdateIcon() {
         // Tries the rebranded icon path first, or the value OrIfEmpty gives with the default icon
         // as its argument. On any failure it logs a warning and retries the default icon alone.
         // If that also fails, the icon stays null.
         using ( var op = this.Operation() ) {
            Icon icon = null ;
            try {
               icon = new System.Drawing.Icon(RebrandingHolder.ApplicationRebrandedIconPath.OrIfEmpty( ApplicationSettings.LiveProtectIcon ) ) ;
            } catch ( Exception ex ) {
               op.Warn( ex ) ;
               try {
                  // go backup icon
                  icon = new System.Drawing.Icon( ApplicationSettings.LiveProtectIcon ) ;
               } catch ( Exception ex2 ) {
                  op.Warn( ex2 ) ;
               }
            }

            // May be null here when both icon loads failed.
            _trayIcon.Icon = icon ;
         }
      }

      private void miStart_Click( object sender, EventArgs e ) {
         try {
            string path = Path.Combine( Application.StartupPath, @"ValleLin.exe" ) ;

            // Process.Start can return null. Disposing the Process object only frees this side's
            // handle, and the started program keeps running.
            var process = Process.Start( path ) ;
            if ( process is { } p )
               p.Dispose() ;
         } catch ( Exception ex ) {
            Log.Error( ex ) ;
            ElriVia.Show( null, @"Failed to start application " + RebrandingHolder.ApplicationCaptionBranded,
                                RebrandingHolder.ApplicationCaptionBranded, ElriViaButtons.OK, MessageBoxIcon.Error );
         }
      }

      private void miExit_Click( object sender, EventArgs e ) {
         // Hiding the icon before exiting keeps a stale image from lingering in the tray.
         _trayIcon.Visible = false ;
         Application.Exit() ;
      }

      /// <summary>
      /// The Index values match the order of AddRange: start, then separator, then exit.
      /// </summary>
      private void InitializeComponent() {
         _cmMenu.MenuItems.AddRange( new MenuItem[] {
                                                       _miStart,
                                                       _miSep,
                                                       _miExit,
                                                    } ) ;

         // 
         // miStart
         // 
         _miStart.Index   = 0 ;
         _miStart.Text    = Properties.Resources.miStart_Text.F( RebrandingHolder.ApplicationCaptionBranded ) ;
         _miStart.Click += miStart_Click ;

         // 
         // miSep
         // 
         _miSep.Index = 1 ;
         _miSep.Text  = Properties.Resources.miSep_Text ;

         // 
         // miExit
         // 
         _miExit.Index   = 2 ;
         _miExit.Text    = Properties.Resources.miExit_Text ;
         _miExit.Click += miExit_Click ;
      }

      private readonly NotifyIcon _trayIcon ;

      private readonly ContextMenu _cmMenu = new ContextMenu() ;
      private readonly MenuItem    _miExit = new MenuItem() ;
      private readonly MenuItem    _miSep   = new MenuItem() ;
      private readonly MenuItem    _miStart = new MenuItem() ;
   }
}

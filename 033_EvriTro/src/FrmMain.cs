/*
 * Runs as a hidden form behind a tray icon whose context menu either launches a separate
 * executable from the startup folder or closes the form. InitializeComponent wires the menu clicks
 * and form events, Load sets the icon, tooltip and visibility, and the closing paths hide the
 * icon.
 */
using System;
using System.IO;
using System.Windows.Forms;
using DorbeVex.Common;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.UI;

using Common;

namespace EvriTro
{
    public partial class FrmMain : VALSAFENForm
    {
        public FrmMain()
        {
            InitializeComponent();
        }

        private void MainForm_Load( object sender, EventArgs e )
        {
            niLiveProtect.Icon = new System.Drawing.Icon( ApplicationSettings.LiveProtectIcon );
            niLiveProtect.Text = string.Format( "{0} {1}", Program.AppName, Resources.LiveProtect_Name );
            // The tray icon appears only when the build enables tray UI and the app is not in
            // silent mode.
            niLiveProtect.Visible = BuildSettings.TrayUIEnabled && !Global.IsSilentMode;

            miStart.Text = string.Format( "Open {0}", Program.AppName );
            miStart.Visible = true;
        }

        protected override void OnHandleCreated( EventArgs e )
        {
            base.OnHandleCreated( e );
            // Hiding as soon as the handle exists keeps the minimized, taskbar-less window from
            // showing.
            this.Hide();
        }

        private void miStart_Click( object sender, EventArgs e )
        {
            try
            {
                // The using block releases the Process handle right away; the launched program
                // keeps running.
                using( System.Diagnostics.Process.Start( Path.Combine( Application.StartupPath, "ValleLin.exe" ) ) )
                {
                }
            }
            catch( Exception ex )
            {
                this.Log.Error( ex );
                ElriVia.Show( this, string.Format( "Failed to start application {0}", Program.AppName ), Program.AppName,
                                    ElriViaButtons.OK, MessageBoxIcon.Error );
            }
        }

        private void miExit_Click( object sender, EventArgs e )
        {
            this.Close();
        }

        private void MainForm_Closed( object sender, EventArgs e )
        {
            niLiveProtect.Visible = false;
        }

        protected override void WndProc( ref Message msg )
        {
            switch (msg.Msg)
            {
                // Closing on session end runs the Closing and Closed handlers, which hide the tray
                // icon.
                case 0x16: // WM_ENDSESSION
                    this.Close();
                    break;
                default:
                    break;
            }
            base.WndProc( ref msg );
        }

        private void MainForm_Closing( object sender, System.ComponentModel.CancelEventArgs e )
        {
            niLiveProtect.Visible = false;
        }
    }
}

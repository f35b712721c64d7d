namespace EvriTro
{
    partial class FrmMain
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.NotifyIcon niLiveProtect;
        private System.Windows.Forms.ContextMenu cmMenu;
        private System.Windows.Forms.MenuItem miStart;
        private System.Windows.Forms.MenuItem miSep;
        private System.Windows.Forms.MenuItem miExit;

        /// <summary> Initializes the Form</summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain));
            this.niLiveProtect = new System.Windows.Forms.NotifyIcon(this.components);
            this.cmMenu = new System.Windows.Forms.ContextMenu();
            this.miStart = new System.Windows.Forms.MenuItem();
            this.miSep = new System.Windows.Forms.MenuItem();
            this.miExit = new System.Windows.Forms.MenuItem();

            this.SuspendLayout();

            // niLiveProtect
            this.niLiveProtect.ContextMenu = this.cmMenu;
            resources.ApplyResources(this.niLiveProtect, "niLiveProtect");

            // cmMenu
            this.cmMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
					this.miStart,
					this.miSep,
					this.miExit});

            // miStart
            this.miStart.Index = 0;
            resources.ApplyResources(this.miStart, "miStart");
            this.miStart.Click += new System.EventHandler(this.miStart_Click);

            // miSep
            this.miSep.Index = 1;
            resources.ApplyResources(this.miSep, "miSep");

            // miExit
            this.miExit.Index = 2;
            resources.ApplyResources(this.miExit, "miExit");
            this.miExit.Click += new System.EventHandler(this.miExit_Click);

            // form
            resources.ApplyResources(this, "$this");
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "FrmMain";
            this.ShowInTaskbar = false;
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
            this.Closed += new System.EventHandler(this.MainForm_Closed);
            this.Load += new System.EventHandler(this.MainForm_Load);

            this.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.niLiveProtect.Visible = false;


                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
    }
}

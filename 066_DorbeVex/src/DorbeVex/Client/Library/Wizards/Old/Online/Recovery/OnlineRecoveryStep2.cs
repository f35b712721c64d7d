/*
 * Second step of the online recovery wizard. LoadValues takes the RecoveryStore from the previous
 * step, reads its systems and loads them into RecoveryControl's tree, on the UI thread if needed.
 * The root of the first system becomes SharedObject, and its check state decides IsValid and
 * AllowNext. Check-state changes in the tree are forwarded as step state changes, so that
 * listeners can re-evaluate the step.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.Backup;
using DorbeVex.Client.Library.Core.Recovery;
using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library.UI.Controls;
using DorbeVex.Client.Library.UI.UserControls;
using DorbeVex.Common;

namespace DorbeVex.Client.Library.UI.OldWizards.Online.Recovery
{
    public class OnlineRecoveryStep2 : BaseWizardStep, ISOSWizardStep
    {
        /// <summary>
        /// Null until a store has been loaded; after a load it may be empty.
        /// </summary>
        private DataUnit[] _systems;
        /// <summary>
        /// Root of the first system. It stays null until a load finds at least one system, and
        /// AllowNext and IsValid need it to be set.
        /// </summary>
        private DataUnit _rootForRestore;
        /// <summary>
        /// Compared by reference, so the tree reloads only when a different store instance arrives.
        /// </summary>
        private RecoveryStore _recoveryStore;
        private System.ComponentModel.IContainer components = null;
        protected DorbeVex.Client.Library.UI.UserControls.RecoveryControl RecoveryControl;

        public OnlineRecoveryStep2()
        {
            this.InitializeComponent();
            // Passes tree check changes on as a state change of the step.
            this.RecoveryControl.OnRecoveryItemsCheckStateChanged += delegate
            {
                RaiseOnWizardStepStateChanged();
            };
        }

        public override object SharedObject
        {
            get { return _rootForRestore; }
        }

        public virtual string Title
        {
            get { return Resources.OnlineRecoveryStep2_Title; }
        }

        public virtual string Details
        {
            get { return Resources.OnlineRecoveryStep2_Details; }
        }

        /// <summary>
        /// Returns false for anything that is not a RecoveryStore. The same store again returns the
        /// earlier result without reloading. A new store is remembered before its systems are read,
        /// so a store with no systems returns false now and on every later call with that same
        /// store.
        /// </summary>
        public override bool LoadValues(object value)
        {
            var rs = value as RecoveryStore;

            if (rs == null)
                return false;

            if (rs == _recoveryStore)
                return _systems != null && _systems.Length > 0;

            _recoveryStore = rs;
            _systems       = _recoveryStore.Systems();

            if(_systems.Length == 0)
                return false;

            _rootForRestore = _systems[0].Root();

            // Loads the tree through Invoke when called off the UI thread.
            if (RecoveryControl.InvokeRequired)
                RecoveryControl.Invoke(new Action<DataUnit[]>((b) => RecoveryControl.LoadTree(b)), new object[] { _systems });
            else
                RecoveryControl.LoadTree(_systems);  

            return true;
        }

        /// <summary>
        /// Only an explicit false blocks advancing. A null check state, which IsValid also accepts,
        /// lets the wizard continue.
        /// </summary>
        public override bool AllowNext()
        {
            if (_rootForRestore.IsChecked == false)
            {
                ElriVia.Show
                    (
                        this,
                        Resources.MB_OnlineRecovery_PleaseSelectFile,
                        Resources.MB_OnlineRecovery_FileNotSelect,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning
                    );

                return false;
            }
            return true;
        }

        /// <summary>
        /// Tells the user that the search found nothing.
        /// </summary>
        public override void LoadValuesFailed()
        {
            ElriVia.Show
                (
                    this,
                    Resources.MB_OnlineRecovery_SearchResultNoResults,
                    Resources.MB_OnlineRecovery_SearchResult,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information
                );
        }

        /// <summary>
        /// Valid when the root is checked or its check state is null, and invalid only for false.
        /// </summary>
        public override bool IsValid()
        {
            if (_rootForRestore.IsChecked == null || _rootForRestore.IsChecked == true)
                return true;

            return false;            
        }       

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OnlineRecoveryStep2));
            this.RecoveryControl = new DorbeVex.Client.Library.UI.UserControls.RecoveryControl();
            this.SuspendLayout();
            // 
            // RecoveryControl
            // 
            this.RecoveryControl.AllowDrop = true;
            resources.ApplyResources(this.RecoveryControl, "RecoveryControl");
            this.RecoveryControl.Name = "RecoveryControl";
            // 
            // OnlineRecoveryStep2
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.RecoveryControl);
            resources.ApplyResources(this, "$this");
            this.Name = "OnlineRecoveryStep2";
            this.ResumeLayout(false);
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

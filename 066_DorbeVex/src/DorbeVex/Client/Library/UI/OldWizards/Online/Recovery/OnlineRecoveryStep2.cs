/*
 * Takes the RecoveryStore passed to LoadValues and builds the local backup tree under the store's
 * filter. It then gets the matching systems and shows them in a checkable RecoveryControl. The
 * first system's root becomes the exposed DataUnit and takes the other systems as children;
 * AllowNext and IsValid refuse to continue while that unit is unchecked. Check-state changes raise
 * the step's state-changed notification, and the Delete key deletes the selected items.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Backup.LocalBackup.Impl;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Recovery;
using DorbeVex.Client.Library.Properties;
using DorbeVex.Client.Library.UI.UserControls;

namespace DorbeVex.Client.Library.UI.OldWizards.Online.Recovery
{
    public class OnlineRecoveryStep2 : BaseWizardStep, ISOSWizardStep
    {
        /// <summary>
        /// Set by the last real load; when empty, LoadValues returns false.
        /// </summary>
        DataUnit[] _systems;
        DataUnit _dataUnit;
        readonly Account _account;

        /// <summary>
        /// Compared by reference so that the same store is never loaded twice.
        /// </summary>
        RecoveryStore _store;

        IContainer components = null;
        protected RecoveryControl RecoveryControl;

        public OnlineRecoveryStep2(Account account)
        {
            _account = account;
            InitializeComponent();
            // Each change in item check state raises the step's state-changed notification.
            RecoveryControl.ItemsCheckStateChanged += (sender, e) => { RaiseOnWizardStepStateChanged(); };
        }

        public override object SharedObject => _dataUnit;

        public virtual string Title
        {
            get => Resources.OnlineRecoveryStep2_Title;
        }

        public virtual string Details
        {
            get => Resources.OnlineRecoveryStep2_Details;
        }

        public override bool LoadValues(object value)
        {
            // A value that is not a RecoveryStore fails the load; the same store as last time
            // returns the earlier result without rebuilding anything.
            if (!(value is RecoveryStore store))
                return false;

            if (ReferenceEquals(store, _store))
                return _systems != null && _systems.Length != 0;

            _store = store;

            var system = new LocalBackupManager(_account);
            var root = new Root();
            system.AddLocalBackupTreeToRoot(root, store.Filter);
            _systems = _store.GetSystems(root);
            if (_systems.Length == 0)
                return false;

            // The first system's root gathers every other system not already among its direct
            // children and not the root itself; if system B is already a child of root R, it is
            // skipped.
            _dataUnit = _systems[0].Root();
            foreach (var path in _systems)
            {
                if (ReferenceEquals(path, _dataUnit) ||
                    !_dataUnit.Children().All(c => !ReferenceEquals(c, path)))
                {
                    continue;
                }

                _dataUnit.Add(path);
            }

            // LoadTree runs on the control's thread, using Invoke when called from another thread.
            if (RecoveryControl.InvokeRequired)
                RecoveryControl.Invoke(new Action<DataUnit[]>(c => { RecoveryControl.LoadTree(c); }), _systems);
            else
                RecoveryControl.LoadTree(_systems);

            return true;
        }

        public override bool AllowNext()
        {
            // Only the value false blocks; any other state of IsChecked lets the wizard continue.
            if (_dataUnit.IsChecked == false)
            {
                ElriVia.Show(this,
                    Resources.MB_OnlineRecovery_PleaseSelectFile,
                    Resources.MB_OnlineRecovery_FileNotSelect,
                    ElriViaButtons.OK,
                    MessageBoxIcon.Warning);
                return false;
            }

            return true;
        }

        public override void LoadValuesFailed()
        {
            ElriVia.Show(this,
                Resources.MB_OnlineRecovery_SearchResultNoResults,
                Resources.MB_OnlineRecovery_SearchResult,
                ElriViaButtons.OK,
                MessageBoxIcon.Asterisk);
        }

        public override bool IsValid()
        {
            return _dataUnit.IsChecked != false;
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Delete is consumed here, so the base class never sees it.
            if (keyData == Keys.Delete)
            {
                RecoveryControl.DeleteSelected();
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(OnlineRecoveryStep2));
            RecoveryControl = new RecoveryControl();
            SuspendLayout();
            RecoveryControl.AllowDrop = true;
            resources.ApplyResources(RecoveryControl, "RecoveryControl");
            RecoveryControl.IsFlatList = false;
            RecoveryControl.Name = "RecoveryControl";
            RecoveryControl.SearchMode = false;
            RecoveryControl.ShowCheckBoxes = true;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.Transparent;
            Controls.Add(RecoveryControl);
            Name = "OnlineRecoveryStep2";
            ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }
    }
}

/*
 * Lets the user choose a backup day, an optional time of day, a name fragment and a size
 * condition, and turns these into a RecoveryStoreFilter and a rich-text summary of the search. The
 * constructor gets a recovery service for the account, subscribes this step to the service's
 * events and bolds the known backup dates in the calendar. The wait button starts a refresh
 * through RefreshDates or stops one through ClassicViewLayout. Progress and finished messages from
 * the service come back through the two Handle methods and drive the button text and the
 * calendar's enabled state. SharedObject exposes a RecoveryStore built from the current filter,
 * which OnlineRecoveryStep2.LoadValues expects as its value.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Caliburn.Micro;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Backup.LocalBackup;
using VALSAFEN.Client.Core.Engines.Backup.LocalBackup.Impl;
using VALSAFEN.Client.Core.Engines.Recovery;
using static VALSAFEN.Client.Core.Global;
using DorbeVex.Client.Library.Properties;
using DorbeVex.Client.Library.UI.Controls;
using DorbeVex.Client.Library.UI.Tools;

namespace DorbeVex.Client.Library.UI.OldWizards.Online.Recovery
{
    public class OnlineRecoveryStep1 : BaseWizardStep, IHandle<RecoveryServiceProgressMessage>,
        IHandle<RecoveryServiceFinishedMessage>, ISOSWizardStep
    {
        /// <summary>
        /// Created once in the constructor; Dispose uses it to unsubscribe this step from its
        /// events.
        /// </summary>
        readonly RecoveryService _recoveryService;
        /// <summary>
        /// Replaced by a RecoveryStoreFilter on every options change; SharedObject compares it with
        /// the current store's filter.
        /// </summary>
        RecoveryFilter _filter = new RecoveryFilter();

        /// <summary>
        /// Rebuilt by the constructor and RefreshDates, and by SharedObject when the filter has
        /// changed, so later steps may get a new instance.
        /// </summary>
        RecoveryStore _recoveryStore;

        /// <summary>
        /// DateTime.MaxValue means no day is selected: it keeps the custom-time checkbox disabled
        /// and makes the filter's upper date bound unlimited.
        /// </summary>
        DateTime _selectedDate = DateTime.MaxValue;

        IContainer components = null;
        protected MonthCalendar mcBackups;
        protected WaitButton ucWaitButton;
        Label lblName;
        TextBox txtName;
        DigitTextBox txtSize;
        SilentComboBox cbxSize;
        Label lblSize;
        Label lblDate;
        InfoBox ibxDescription;
        Panel pnlCalendar;
        DateTimePicker dtpCustomTime;
        CheckBox cbxCustomTime;

        public OnlineRecoveryStep1(Account account)
        {
            InitializeComponent();
            Guard.AgainstNull(account, nameof(account));

            // Each shared image is cloned while locked on that image, so the button gets its own
            // copy and other code locking the same image is kept out during the clone.
            lock (ImageResource.WaitAjaxBig)
                ucWaitButton.WaitPicture = (Image) ImageResource.WaitAjaxBig.Clone();
            lock (ImageResource.Refresh)
                ucWaitButton.ReadyPicture = (Image) ImageResource.Refresh.Clone();
            ucWaitButton.TextWait = string.Format(Resources.VALSAFENCl_ProcessData, 0);
            // The link area covers the last six characters of the wait text; a 30-character text
            // gives LinkArea(24, 6).
            ucWaitButton.LinkAreaWait = new LinkArea(ucWaitButton.TextWait.Length - 6, 6);

            _recoveryService =
                RecoveryService.Get(account, new LocalBackupManager(account), null, 10);
            // Subscribing routes the service's progress and finished messages to the Handle
            // methods; Dispose undoes it.
            _recoveryService.Events.Subscribe(this);
            mcBackups.BoldedDates = _recoveryService.BackupDates();
            // Preselects the third size option so the size comparison has a selected item once a
            // size is typed.
            cbxSize.SelectedIndex = 2;
            // Builds the first filter and description before the store below is created from that
            // filter.
            OnWizardOptionsChanged(null, null);
            _recoveryStore = new RecoveryStore(filter: (RecoveryStoreFilter)_filter);

            // The time controls stay off until a day is picked; OnWizardOptionsChanged enables the
            // checkbox once _selectedDate is set.
            cbxCustomTime.Enabled = false;
            cbxCustomTime.Checked = false;
            dtpCustomTime.Enabled = false;
        }

        /// <summary>
        /// Rebuilds the time controls' enabled state, the summary text and _filter from the current
        /// control values. It runs from the constructor, on calendar selection, on custom-time
        /// changes and on Validated of the name, size and size-condition controls.
        /// </summary>
        void OnWizardOptionsChanged(object sender, EventArgs e)
        {
            cbxCustomTime.Enabled = _selectedDate != DateTime.MaxValue;
            dtpCustomTime.Enabled = cbxCustomTime.Enabled && cbxCustomTime.Checked;

            // Blank size text means any size; otherwise the selected item must equal one of the
            // three ApplicationResource size constants, or NotSupportedException is thrown.
            var fileSizeFilterText =
                txtSize.Text.Trim().Length == 0
                    ? Resources.SearchFiles_SizeAny
                    : (string) cbxSize.SelectedItem == ApplicationResource.SizeIs
                        ? string.Format(Resources.SearchFiles_SizeEqual, txtSize.Text)
                        : ((string) cbxSize.SelectedItem == ApplicationResource.SizeMore
                            ? string.Format(Resources.SearchFiles_SizeMore, txtSize.Text)
                            : ((string) cbxSize.SelectedItem == ApplicationResource.SizeLess
                                ? string.Format(Resources.SearchFiles_SizeLess, txtSize.Text)
                                : throw new NotSupportedException()));
            // Upper time bound: unlimited with no day, the day plus the picker's time of day when
            // custom time is on, else the last millisecond of the day, so picking 5 March gives 5
            // March 23:59:59.999.
            var whatTime = _selectedDate == DateTime.MaxValue
                ? DateTime.MaxValue
                : dtpCustomTime.Enabled
                    ? _selectedDate.Add(dtpCustomTime.Value.TimeOfDay)
                    : _selectedDate.AddDays(1).AddMilliseconds(-1);
            // The "today" text appears only when whatTime is exactly today's midnight, that is
            // today's date with custom time 00:00; the end-of-day value never equals it.
            var whatTimeText = whatTime == DateTime.Today
                ? Resources.SearchFiles_DateToday
                : (whatTime == DateTime.MaxValue
                    ? Resources.SearchFiles_DateAny
                    : string.Format(Resources.SearchFiles_Date, whatTime.ToString(CultureInfo.CurrentCulture)));

            var whatName = txtName.Text.Trim().Length == 0
                ? Resources.SearchFiles_NameFileAny
                : string.Format(Resources.SearchFiles_NameFile, txtName.Text);

            // Placeholders $1, $2 and $3 in the template take the size, date and name phrases in
            // that order.
            var sDescription = Resources.SearchFiles_Description.Replace("$1", fileSizeFilterText);
            sDescription = sDescription.Replace("$2", whatTimeText);
            sDescription = sDescription.Replace("$3", whatName);

            ibxDescription.Rtf = sDescription;
            ibxDescription.Update();
            long nMinSize;
            long nMaxSize;
            // Convert.ToInt64 below throws if the size text is not a whole number within long's
            // range.
            if (txtSize.Text.Length == 0)
            {
                nMinSize = 0;
                nMaxSize = long.MaxValue;
            }
            else
            {
                var nSize = Convert.ToInt64(txtSize.Text);
                switch ((string) cbxSize.SelectedItem)
                {
                    // Equal gives a one-value range, so a size of 100 becomes 100..100.
                    case ApplicationResource.SizeIs:
                        nMinSize = nSize;
                        nMaxSize = nSize;
                        break;
                    case ApplicationResource.SizeMore:
                        nMinSize = nSize;
                        nMaxSize = long.MaxValue;
                        break;
                    // Less is exclusive: a size of 100 gives the range 0..99.
                    case ApplicationResource.SizeLess:
                        nMinSize = 0;
                        nMaxSize = nSize - 1;
                        break;
                    default:
                        throw new NotSupportedException();
                }
            }

            // The lower date bound is DateTime.MinValue, so the filter takes everything up to
            // whatTime.
            _filter = new RecoveryStoreFilter(txtName.Text.Trim(), nMinSize, nMaxSize, DateTime.MinValue, whatTime);
        }

        public override object SharedObject
        {
            get
            {
                // The store is reused while its filter still equals _filter, so reading this again
                // with no changes returns the same instance and OnlineRecoveryStep2 skips
                // reloading.
                if (!_recoveryStore.Filter.Equals(_filter))
                    _recoveryStore = new RecoveryStore(filter: (RecoveryStoreFilter)_filter);
                return _recoveryStore;
            }
        }

        /// <summary>
        /// Besides the control itself, only the name label and the wait button get the new colour.
        /// </summary>
        public override Color ForeColor
        {
            get => base.ForeColor;
            set
            {
                base.ForeColor = value;
                lblName.ForeColor = value;
                ucWaitButton.ForeColor = value;
            }
        }

        public virtual string Title
        {
            get => Resources.OnlineRecoveryStep1_Title;
        }

        public virtual string Details
        {
            get => Resources.OnlineRecoveryStep1_Details;
        }

        /// <summary>
        /// Ignores value and starts a refresh if the service has not completed one; it always
        /// reports success.
        /// </summary>
        public override bool LoadValues(object value)
        {
            if (!_recoveryService.IsRefreshed)
            {
                RefreshDates();
                ucWaitButton.State = WaitButton.WaitState.Wait;
            }

            return true;
        }

        /// <summary>
        /// Blocks while a refresh is running. If no refresh has completed, a Yes answer starts one
        /// and stays on this step, and a No answer lets the wizard go on with the current data.
        /// </summary>
        public override bool AllowNext()
        {
            if (_recoveryService.IsRefreshing)
            {
                ElriVia.Show(this, Resources.OnlineRecoveryStep1_AllowNext_Still_retrieving_data_from_the_server_,
                    RebrandingHolder.ApplicationCaptionBranded, ElriViaButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }

            if (!_recoveryService.IsRefreshed &&
                DialogResult.Yes == ElriVia.Show(this, Resources.RecoveryInfoInconsistantData,
                    RebrandingHolder.ApplicationCaptionBranded, ElriViaButtons.YesNo, MessageBoxIcon.Question))
            {
                RefreshDates();
                return false;
            }

            return true;
        }


        public override void ProcessFinishRequest(FinishResult finishResult)
        {
            // Skip and GoToClassicView both stop any running refresh; other results are ignored.
            if (finishResult == FinishResult.Skip)
                ClassicViewLayout(this, EventArgs.Empty);
            else if (finishResult == FinishResult.GoToClassicView)
                ClassicViewLayout(this, EventArgs.Empty);
        }

        void OnSelectedDateChanged(object sender, DateRangeEventArgs e)
        {
            // The calendar allows one selected day, so SelectionEnd is that day.
            _selectedDate = mcBackups.SelectionEnd;
            OnWizardOptionsChanged(new object(), new EventArgs());
        }

        void OnReady(object sender, EventArgs e)
        {
            RefreshDates();
        }

        /// <summary>
        /// Resets the wait text to a zero count and disables the calendar until the finished
        /// message re-enables it. It then starts the refresh without awaiting it and builds a new
        /// store instance.
        /// </summary>
        void RefreshDates()
        {
            ucWaitButton.TextWait = string.Format(Resources.VALSAFENCl_ProcessData, 0);
            ucWaitButton.LinkAreaWait = new LinkArea(ucWaitButton.TextWait.Length - 6, 6);
            ucWaitButton.State = WaitButton.WaitState.Wait;
            mcBackups.Enabled = false;
            _recoveryService.StartRefreshWithoutWaiting();
            _recoveryStore = new RecoveryStore(filter: (RecoveryStoreFilter)_filter);
        }

        /// <summary>
        /// Keeps the wait button disabled while the stop is awaited; the finally block enables it
        /// again even if StopRefresh throws.
        /// </summary>
        async void ClassicViewLayout(object sender, EventArgs e)
        {
            try
            {
                ucWaitButton.Enabled = false;
                await _recoveryService.StopRefresh();
            }
            finally
            {
                ucWaitButton.Enabled = true;
            }
        }

        public void Handle(RecoveryServiceProgressMessage message)
        {
            // Messages arriving off the UI thread are passed to the UI thread through SafeInvoke,
            // which calls this method again there.
            if (InvokeRequired)
            {
                this.SafeInvoke(Handle, message);
                return;
            }

            switch (message.OperationType)
            {
                // The clean-up and deleted-data texts are shown only once IsRecoveryDataFinished
                // is true; recovery-data progress is always shown. An unknown operation type
                // throws.
                case RecoveryServiceProgressMessage.OperationTypes.CleanUpDirectories:
                    if (_recoveryService.IsRecoveryDataFinished)
                    {
                        ucWaitButton.TextWait =
                            Resources.GRD_CleanUp_Folders.F(message.Count);
                        ucWaitButton.LinkAreaWait = new LinkArea(ucWaitButton.TextWait.Length - 6, 6);
                    }

                    break;
                case RecoveryServiceProgressMessage.OperationTypes.CleanUpFiles:
                    if (_recoveryService.IsRecoveryDataFinished)
                    {
                        ucWaitButton.TextWait = Resources.GRD_CleanUp_Files;
                        ucWaitButton.LinkAreaWait = new LinkArea(ucWaitButton.TextWait.Length - 6, 6);
                    }

                    break;
                case RecoveryServiceProgressMessage.OperationTypes.GettingDeletedData:
                    if (_recoveryService.IsRecoveryDataFinished)
                    {
                        ucWaitButton.TextWait =
                            Resources.GRD_Getting_Deleted_Files.F(message.Count);
                        ucWaitButton.LinkAreaWait = new LinkArea(ucWaitButton.TextWait.Length - 6, 6);
                    }

                    break;
                case RecoveryServiceProgressMessage.OperationTypes.GettingRecoveryData:
                    ucWaitButton.TextWait =
                        Resources.VALSAFENCl_ProcessData.F(message.Count);
                    ucWaitButton.LinkAreaWait = new LinkArea(
                        ucWaitButton.TextWait.Length - 6, 6);

                    break;
                default:
                    throw new InvalidEnumArgumentException();
            }
        }

        public void Handle(RecoveryServiceFinishedMessage message)
        {
            if (InvokeRequired)
            {
                this.SafeInvoke(Handle, message);
                return;
            }

            switch (message.OperationType)
            {
                // Only the All message ends the wait. It re-enables the calendar, reloads the
                // bolded dates and reports a non-empty error.
                case RecoveryServiceFinishedMessage.OperationTypes.All:
                    ucWaitButton.State = WaitButton.WaitState.Ready;
                    mcBackups.Enabled = true;
                    mcBackups.BoldedDates = _recoveryService.BackupDates();
                    if (!string.IsNullOrEmpty(message.Error))
                        ElriVia.Show(this,
                            "Error: " + Resources.MB_ErrorRefreshFromServer, ElriViaButtons.OK,
                            MessageBoxIcon.Error);

                    break;
                case RecoveryServiceFinishedMessage.OperationTypes.GettingDeletedData:
                case RecoveryServiceFinishedMessage.OperationTypes.GettingRecoveryData:
                    break;
                default:
                    throw new InvalidEnumArgumentException();
            }
        }

        /// <summary>
        /// Designer layout; also wires the calendar, the text and combo Validated events, the
        /// custom-time events and the wait button's ReadyClick and WaitClick handlers.
        /// </summary>
        void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(OnlineRecoveryStep1));
            cbxCustomTime = new CheckBox();
            dtpCustomTime = new DateTimePicker();
            pnlCalendar = new Panel();
            mcBackups = new MonthCalendar();
            txtName = new TextBox();
            lblName = new Label();
            lblSize = new Label();
            lblDate = new Label();
            ibxDescription = new InfoBox();
            txtSize = new DigitTextBox();
            cbxSize = new SilentComboBox();
            ucWaitButton = new WaitButton();
            pnlCalendar.SuspendLayout();
            SuspendLayout();
            resources.ApplyResources(cbxCustomTime, "cbxCustomTime");
            cbxCustomTime.Name = "cbxCustomTime";
            cbxCustomTime.UseVisualStyleBackColor = true;
            cbxCustomTime.CheckedChanged += (sender, e) =>
            {
                dtpCustomTime.Enabled = ((CheckBox) sender).Checked;
                OnWizardOptionsChanged(null, null);
            };
            resources.ApplyResources(dtpCustomTime, "dtpCustomTime");
            dtpCustomTime.Format = DateTimePickerFormat.Time;
            dtpCustomTime.Name = "dtpCustomTime";
            dtpCustomTime.ShowUpDown = true;
            dtpCustomTime.ValueChanged += (sender, e) => { OnWizardOptionsChanged(null, null); };
            resources.ApplyResources(pnlCalendar, "pnlCalendar");
            pnlCalendar.Controls.Add(mcBackups);
            pnlCalendar.Name = "pnlCalendar";
            resources.ApplyResources(mcBackups, "mcBackups");
            mcBackups.MaxSelectionCount = 1;
            mcBackups.Name = "mcBackups";
            mcBackups.DateSelected += OnSelectedDateChanged;
            resources.ApplyResources(txtName, "txtName");
            txtName.Name = "txtName";
            txtName.Validated += OnWizardOptionsChanged;
            resources.ApplyResources(lblName, "lblName");
            lblName.BackColor = Color.Transparent;
            lblName.Name = "lblName";
            resources.ApplyResources(lblSize, "lblSize");
            lblSize.BackColor = Color.Transparent;
            lblSize.Name = "lblSize";
            resources.ApplyResources(lblDate, "lblDate");
            lblDate.BackColor = Color.Transparent;
            lblDate.Name = "lblDate";
            ibxDescription.AllowBold = false;
            ibxDescription.BackColor = Color.Transparent;
            ibxDescription.BorderColor = Color.Black;
            resources.ApplyResources(ibxDescription, "ibxDescription");
            ibxDescription.ImageMarginLeft = 10;
            ibxDescription.ImageMarginTop = 10;
            ibxDescription.InfoImage = null;
            ibxDescription.Name = "ibxDescription";
            ibxDescription.Rtf = string.Empty;
            ibxDescription.TextMarginRigth = 20;
            ibxDescription.TextMarginTop = 15;
            resources.ApplyResources(txtSize, "txtSize");
            txtSize.Name = "txtSize";
            txtSize.Validated += OnWizardOptionsChanged;
            cbxSize.DropDownStyle = ComboBoxStyle.DropDownList;
            resources.ApplyResources(cbxSize, "cbxSize");
            cbxSize.Items.AddRange(new object[]
            {
                resources.GetString("cbxSize.Items"),
                resources.GetString("cbxSize.Items1"),
                resources.GetString("cbxSize.Items2")
            });
            cbxSize.Name = "cbxSize";
            cbxSize.Validated += OnWizardOptionsChanged;
            resources.ApplyResources(ucWaitButton, "ucWaitButton");
            ucWaitButton.Name = "ucWaitButton";
            ucWaitButton.ReadyPicture = null;
            ucWaitButton.State = WaitButton.WaitState.Ready;
            ucWaitButton.WaitPicture = null;
            ucWaitButton.ReadyClick += OnReady;
            ucWaitButton.WaitClick += ClassicViewLayout;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            Controls.Add(cbxCustomTime);
            Controls.Add(dtpCustomTime);
            Controls.Add(pnlCalendar);
            Controls.Add(ibxDescription);
            Controls.Add(txtName);
            Controls.Add(txtSize);
            Controls.Add(cbxSize);
            Controls.Add(lblSize);
            Controls.Add(lblDate);
            Controls.Add(lblName);
            Controls.Add(ucWaitButton);
            Name = "OnlineRecoveryStep1";
            pnlCalendar.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            // Unsubscribing whether or not disposing is true stops the service from delivering
            // messages to a disposed control.
            if (_recoveryService != null)
                _recoveryService.Events.Unsubscribe(this);
            base.Dispose(disposing);
        }
    }
}

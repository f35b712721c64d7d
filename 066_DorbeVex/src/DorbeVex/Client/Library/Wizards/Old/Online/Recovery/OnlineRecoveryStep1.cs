/*
 * First step of the online recovery wizard. It turns a calendar date, a file-name text and a size
 * condition into a RecoveryFilter, and shows the same criteria as RTF in an info box. The
 * account's RecoveryService refreshes recovery information in the background; its Progress and
 * Finish events update the wait button and calendar, and they are marshalled onto the UI thread
 * first. SharedObject passes on a RecoveryStore that matches the current filter. AllowNext keeps
 * the user on this step while a refresh runs, and asks whether to refresh when the data was never
 * refreshed.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.Recovery;
using DorbeVex.Client.Library.Core.User;
using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library.UI.Controls;
using DorbeVex.Common;
using DorbeVex.Member;

namespace DorbeVex.Client.Library.UI.OldWizards.Online.Recovery
{
    
    public class OnlineRecoveryStep1 : BaseWizardStep, ISOSWizardStep
    {
        readonly Account _account;
        /// <summary>
        /// Looked up by the account's login. The constructor subscribes to its events, and Dispose
        /// removes those subscriptions.
        /// </summary>
        readonly RecoveryService _recoveryServie;
        /// <summary>
        /// Rebuilt whenever the filter it was made from no longer equals _filter, and also on every
        /// refresh.
        /// </summary>
        private RecoveryStore _rs;
        private System.ComponentModel.IContainer components = null;
        protected System.Windows.Forms.MonthCalendar mcBackups;
        protected WaitButton ucWaitButton;
        private System.Windows.Forms.Label lbPickABackup;
        private System.Windows.Forms.TextBox tbFileNameContains;
        private DigitTextBox tbFileSizeInKb;
        private SilentComboBox cbCriteriVolume;
        private System.Windows.Forms.Label lbFileNameContains;
        private System.Windows.Forms.Label lbFileSize;
        private InfoBox infoBoxSearchFor;
        /// <summary>
        /// Replaced with a new object each time the criteria handler runs, never changed in place.
        /// </summary>
        RecoveryFilter _filter = new RecoveryFilter();
        /// <summary>
        /// DateTime.MaxValue means no date has been picked yet. The legend then shows "any date",
        /// and DateTo stays at MaxValue.
        /// </summary>
        DateTime _date = DateTime.MaxValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="OnlineRecoveryStep1"/> class.
        /// </summary>
        /// <param name="account">The account.</param>
        public OnlineRecoveryStep1(Account account)
        {
            this.InitializeComponent();
            Guard.AgainstNull(account, "account");
             
            this._account          = account;
            // Clones the shared images while holding a lock on them, so that this button gets its
            // own copy. Any other code that locks the same image waits while the copy is made.
            lock (ImageResource.WaitAjaxBig)
            {
                this.ucWaitButton.WaitPicture = (Image)ImageResource.WaitAjaxBig.Clone();
            }
            lock (ImageResource.Refresh)
            {
                this.ucWaitButton.ReadyPicture = (Image)ImageResource.Refresh.Clone();
            }
            this.ucWaitButton.TextWait = string.Format(
                                                        Resources.VALSAFENCl_ProcessData, 0);
            // The link covers the last 6 characters of the wait text: a 30-character text gives a
            // link starting at 24 with length 6.
            this.ucWaitButton.LinkAreaWait = new LinkArea(ucWaitButton.TextWait.Length - 6, 6);
            this._recoveryServie = RecoveryService.Get(_account.Login);
            // These handler subscriptions must match the removals in Dispose.
            this._recoveryServie.Finish   += new Action<string>(ucWaitButton_Finished);
            this._recoveryServie.Progress += new Action<int>(ucWaitButton_Progress);
            
            // Dates that have backups are shown in bold, using whatever the service already knows
            // at this point.
            mcBackups.BoldedDates = _recoveryServie.BackupDates();

            // Selects the third size condition, then runs the criteria handler once so that the
            // legend and _filter exist before _rs is built from them.
            cbCriteriVolume.SelectedIndex = 2;
            cbCriteriaDate_CheckedChanged(new object(), new EventArgs());
            _rs = new RecoveryStore(_filter);   
        }

        /// <summary>
        /// Rebuilds the RTF legend and _filter from the current control values. It is wired to
        /// Validated on the name, size and condition inputs, and is called after a calendar date is
        /// picked.
        /// </summary>
        void cbCriteriaDate_CheckedChanged(object sender, EventArgs e)
        {
            string legendForSize, legendForDate, legendForFile;           
            
            if(tbFileSizeInKb.Text.Length == 0)
            {
                legendForSize = Resources.SearchFiles_SizeAny;
            }
            else
            {
                // Only the literal item texts "equal to", "more than" and "less than" are matched.
                // If the size box is not empty, any other selected text throws
                // NotSupportedException.
                switch ((string)cbCriteriVolume.SelectedItem)
                {                   
                    case "equal to":
                        legendForSize = String.Format(Resources.SearchFiles_SizeEqual, tbFileSizeInKb.Text);
                        break;
                    case "more than":
                        legendForSize = String.Format(Resources.SearchFiles_SizeMore , tbFileSizeInKb.Text);
                        break;
                    case "less than":
                        legendForSize = String.Format(Resources.SearchFiles_SizeLess , tbFileSizeInKb.Text);
                        break;
                    default:
                        throw new NotSupportedException();
                }            
            }
            // Today gets its own wording, MaxValue means no date was picked, and any other date is
            // formatted with ToString.
            if (_date == DateTime.Today)
            {
                legendForDate = Resources.SearchFiles_DateToday;
            }
            else if(_date == DateTime.MaxValue)
                legendForDate = Resources.SearchFiles_DateAny;
            else
                legendForDate = String.Format(Resources.SearchFiles_Date, _date.ToString());

            legendForFile = tbFileNameContains.Text.Trim().Length == 0 ? Resources.SearchFiles_NameFileAny : string.Format(Resources.SearchFiles_NameFile, tbFileNameContains.Text);

            // Fills the @sizes@, @date@ and @searchStr@ placeholders in the description template.
            string rtf = Resources.SearchFiles_Description.Replace("@sizes@", legendForSize);
            rtf = rtf.Replace("@date@", legendForDate);
            rtf = rtf.Replace("@searchStr@", legendForFile);
            this.infoBoxSearchFor.Rtf = rtf;
            this.infoBoxSearchFor.Update();
            
            // DateFrom is always MinValue, so the filter covers everything up to the picked date,
            // or everything at all when no date has been picked.
            _filter = new RecoveryFilter
            {
                FileName      = tbFileNameContains.Text.Trim(),
                DateFrom      = DateTime.MinValue,
                DateTo        = _date
            };

            if (tbFileSizeInKb.Text.Length == 0)
            {              
                _filter.FileSizeInKbFrom = 0;
                _filter.FileSizeInKbTo = long.MaxValue;
            }
            else
            {
                // Convert.ToInt64 throws for non-numeric text and for values beyond long's range.
                // With a value of 100, "equal to" gives 100..100, "more than" gives
                // 100..long.MaxValue, and "less than" gives 0..99. A value of 0 with "less than"
                // gives 0..-1.
                var tbValue = Convert.ToInt64(tbFileSizeInKb.Text);
                switch ((string)cbCriteriVolume.SelectedItem)
                {
                    case "equal to":
                        _filter.FileSizeInKbFrom = tbValue;
                        _filter.FileSizeInKbTo = tbValue;
                        break;
                    case "more than":
                        _filter.FileSizeInKbFrom = tbValue;
                        _filter.FileSizeInKbTo = long.MaxValue;
                        break;
                    case "less than":
                        _filter.FileSizeInKbFrom = 0;
                        _filter.FileSizeInKbTo = tbValue - 1;
                        break;
                    default:
                        throw new NotSupportedException();
                }                
            }
        }

        /// <summary>
        /// Keeps returning the same store while its filter equals _filter. When the criteria change
        /// it returns a new store; OnlineRecoveryStep2.LoadValues compares stores by reference, so
        /// a new store makes that step reload.
        /// </summary>
        public override object SharedObject
        {
            get
            {
                if(_rs.Filter.Equals(_filter) == false)
                    _rs = new RecoveryStore(_filter);

                return _rs;
            }
        }

        #region Properties
        /// <summary>
        /// Passes the colour on to the pick-a-backup label and the wait button only.
        /// </summary>
        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                base.ForeColor       = value;
                lbPickABackup.ForeColor = value;
                ucWaitButton.ForeColor  = value;
            }
        }

        public virtual string Title
        {
            get
            {
                return Resources.OnlineRecoveryStep1_Title;
            }
        }
        public virtual string Details
        {
            get
            {
                return Resources.OnlineRecoveryStep1_Details;
            }
        }
        #endregion

        /// <summary>
        /// Loads the values.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public override bool LoadValues(object value)
        {
            // Ignores its argument. If the service has not been refreshed it starts a refresh, and
            // it always returns true.
            if (!_recoveryServie.IsRefreshed)
            {
                RefreshRecoveryInfo();
                ucWaitButton.State = WaitButton.WaitState.Wait;
            }
            return true;
        }


        /// <summary>
        /// Allows the next.
        /// </summary>
        /// <returns></returns>
        public override bool AllowNext()
        {
            // While a refresh is running the step will not advance. If the data was never
            // refreshed, Yes starts a refresh and keeps the user here, while No lets the wizard
            // continue with the current data.
            if(_recoveryServie.IsRefreshing)
            {
                ElriVia.Show(this, "Recovery information is being gathered at this moment. Please wait untill this process ends.", ApplicationSettings.ApplicationCaptionBranded, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            if (_recoveryServie.IsRefreshed == false)
            {
                if (DialogResult.Yes == ElriVia.Show(
                                                   this,
                                                   Resources.RecoveryInfoInconsistantData,
                                                   ApplicationSettings.ApplicationCaptionBranded,
                                                   MessageBoxButtons.YesNo,
                                                   MessageBoxIcon.Question)
                    )
                {                  
                    RefreshRecoveryInfo();
                    return false;
                }
            }
            return true;
        }
       
        /// <summary>
        /// Processes the finish request.
        /// </summary>
        /// <param name="finishResult">The finish result.</param>
        public override void ProcessFinishRequest(FinishResult finishResult)
        {
            // Skip and GoToClassicView stop the refresh the same way a click on the wait button
            // does. Any other result does nothing.
            switch (finishResult)
            {
                case FinishResult.Skip:
                case FinishResult.GoToClassicView:
                    ucWaitButton_WaitClick(this, EventArgs.Empty);
                    break;
            }
        }

        /// <summary>
        /// Handles the Progress event of the recovery service.
        /// </summary>
        /// <param name="progress">The progress.</param>
        private void ucWaitButton_Progress(int progress)
        {
            // Can be raised off the UI thread. In that case it calls itself again through Invoke,
            // which blocks the caller until the UI update is done.
            if (this.InvokeRequired)
            {
                Invoke(new Action<int>(ucWaitButton_Progress), new object[] { progress });
                return;
            }

            // The link area is computed again because the length of the text changes with the
            // progress number.
            ucWaitButton.TextWait = string.Format(Resources.VALSAFENCl_ProcessData, progress);
            this.ucWaitButton.LinkAreaWait = new LinkArea(ucWaitButton.TextWait.Length - 6, 6);
        }

        /// <summary>
        /// Handles the Finish event of the recovery service.
        /// </summary>
        /// <param name="errorMessage">The error message.</param>
        private void ucWaitButton_Finished(string errorMessage)
        {
            // Calls itself again on the UI thread when needed. It then restores the button,
            // re-enables the calendar and reloads the bold backup dates. A non-empty error message
            // is shown to the user.
            if (this.InvokeRequired)
            {
                Invoke(new Action<string>(ucWaitButton_Finished), new object[] { errorMessage });
                return;
            }

            ucWaitButton.State = WaitButton.WaitState.Ready;
            mcBackups.Enabled = true;
            mcBackups.BoldedDates  = _recoveryServie.BackupDates();

            if (!String.IsNullOrEmpty(errorMessage))
            {
                ElriVia.Show(this, 
                                   string.Format(
                                            Resources.MB_ErrorRefreshFromServer, 
                                            errorMessage), 
                                   MessageBoxButtons.OK, 
                                   MessageBoxIcon.Error
                                   );
            }
        }

        private void ucWaitButton_ReadyClick(object sender, EventArgs e)
        {
            RefreshRecoveryInfo();
        }

        /// <summary>
        /// Disables the calendar until Finish fires. Replacing _rs means SharedObject will not hand
        /// out a store made before this refresh, even when the filter is unchanged.
        /// </summary>
        private void RefreshRecoveryInfo()
        {
            ucWaitButton.State    = WaitButton.WaitState.Wait;
            mcBackups.Enabled = false;
            _recoveryServie.StartRefresh();
            _rs = new RecoveryStore(_filter);
        }

        private void ucWaitButton_WaitClick(object sender, EventArgs e)
        {
            _recoveryServie.StopRefresh();
        }       

        /// <summary>
        /// MaxSelectionCount is 1, so SelectionEnd is the single day the user picked.
        /// </summary>
        private void mcBackups_DateSelected(object sender, DateRangeEventArgs e)
        {
            _date = mcBackups.SelectionEnd;
            cbCriteriaDate_CheckedChanged(new object(), new EventArgs());
        }

        #region Component Designer generated code

        /// <summary>
        /// Builds and lays out the controls. It hooks the three criteria inputs' Validated events,
        /// the calendar's DateSelected and the wait button's two clicks to the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OnlineRecoveryStep1));
            this.ucWaitButton = new WaitButton();
            this.mcBackups = new System.Windows.Forms.MonthCalendar();
            this.lbPickABackup = new System.Windows.Forms.Label();
            this.tbFileNameContains = new System.Windows.Forms.TextBox();
            this.tbFileSizeInKb = new DigitTextBox();
            this.cbCriteriVolume = new SilentComboBox();
            this.lbFileNameContains = new System.Windows.Forms.Label();
            this.lbFileSize = new System.Windows.Forms.Label();
            this.infoBoxSearchFor = new InfoBox();
            this.SuspendLayout();
            // 
            // ucWaitButton
            // 
            resources.ApplyResources(this.ucWaitButton, "ucWaitButton");
            this.ucWaitButton.Name = "ucWaitButton";
            this.ucWaitButton.ReadyPicture = null;
            this.ucWaitButton.State = WaitButton.WaitState.Ready;
            this.ucWaitButton.WaitPicture = null;
            this.ucWaitButton.ReadyClick += new System.EventHandler(this.ucWaitButton_ReadyClick);
            this.ucWaitButton.WaitClick += new System.EventHandler(this.ucWaitButton_WaitClick);
            // 
            // mcBackups
            // 
            resources.ApplyResources(this.mcBackups, "mcBackups");
            this.mcBackups.MaxSelectionCount = 1;
            this.mcBackups.Name = "mcBackups";
            this.mcBackups.TitleBackColor = System.Drawing.Color.FromArgb(46, 106, 168);
            this.mcBackups.DateSelected += new System.Windows.Forms.DateRangeEventHandler(this.mcBackups_DateSelected);
            // 
            // lbPickABackup
            // 
            resources.ApplyResources(this.lbPickABackup, "lbPickABackup");
            this.lbPickABackup.BackColor = System.Drawing.Color.Transparent;
            this.lbPickABackup.Name = "lbPickABackup";
            // 
            // tbFileNameContains
            // 
            resources.ApplyResources(this.tbFileNameContains, "tbFileNameContains");
            this.tbFileNameContains.Name = "tbFileNameContains";
            this.tbFileNameContains.Validated += new System.EventHandler(this.cbCriteriaDate_CheckedChanged);
            // 
            // tbFileSizeInKb
            // 
            resources.ApplyResources(this.tbFileSizeInKb, "tbFileSizeInKb");
            this.tbFileSizeInKb.Name = "tbFileSizeInKb";
            this.tbFileSizeInKb.Validated += new System.EventHandler(this.cbCriteriaDate_CheckedChanged);
            // 
            // cbCriteriVolume
            // 
            this.cbCriteriVolume.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cbCriteriVolume, "cbCriteriVolume");
            this.cbCriteriVolume.Items.AddRange(new object[] {
            resources.GetString("cbCriteriVolume.Items"),
            resources.GetString("cbCriteriVolume.Items1"),
            resources.GetString("cbCriteriVolume.Items2")});
            this.cbCriteriVolume.Name = "cbCriteriVolume";
            this.cbCriteriVolume.Validated += new System.EventHandler(this.cbCriteriaDate_CheckedChanged);
            // 
            // lbFileNameContains
            // 
            resources.ApplyResources(this.lbFileNameContains, "lbFileNameContains");
            this.lbFileNameContains.BackColor = System.Drawing.Color.Transparent;
            this.lbFileNameContains.Name = "lbFileNameContains";
            // 
            // lbFileSize
            // 
            resources.ApplyResources(this.lbFileSize, "lbFileSize");
            this.lbFileSize.BackColor = System.Drawing.Color.Transparent;
            this.lbFileSize.Name = "lbFileSize";
            // 
            // infoBoxSearchFor
            // 
            this.infoBoxSearchFor.AllowBold = false;
            resources.ApplyResources(this.infoBoxSearchFor, "infoBoxSearchFor");
            this.infoBoxSearchFor.BackColor = System.Drawing.Color.Transparent;
            this.infoBoxSearchFor.BorderColor = System.Drawing.Color.Black;
            this.infoBoxSearchFor.ImageMarginLeft = 10;
            this.infoBoxSearchFor.ImageMarginTop = 10;
            this.infoBoxSearchFor.InfoImage = null;
            this.infoBoxSearchFor.Name = "infoBoxSearchFor";
            this.infoBoxSearchFor.Rtf = string.Empty;
            this.infoBoxSearchFor.TextMarginRigth = 20;
            this.infoBoxSearchFor.TextMarginTop = 15;
            // 
            // OnlineRecoveryStep1
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.infoBoxSearchFor);
            this.Controls.Add(this.tbFileNameContains);
            this.Controls.Add(this.tbFileSizeInKb);
            this.Controls.Add(this.cbCriteriVolume);
            this.Controls.Add(this.lbFileNameContains);
            this.Controls.Add(this.lbFileSize);
            this.Controls.Add(this.lbPickABackup);
            this.Controls.Add(this.ucWaitButton);
            this.Controls.Add(this.mcBackups);
            resources.ApplyResources(this, "$this");
            this.Name = "OnlineRecoveryStep1";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// Removes the handlers from the service so that it stops calling into this control.
        /// Delegates with the same target and method remove the ones added in the constructor.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && _recoveryServie != null)
            {
                _recoveryServie.Finish   -= new Action<string>(ucWaitButton_Finished);
                _recoveryServie.Progress -= new Action<int>(ucWaitButton_Progress);
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

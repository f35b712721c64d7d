/*
 * Wizard step that exposes the backup set's smart scanner and its settings to the scanner view,
 * and blocks leaving the step while a scan runs. All properties read through StepContext, so the
 * scanner, its settings and the repository are shared with the rest of the wizard. Submit either
 * cancels a running scan and discards its settings or saves them.
 */
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Backup.SmartScanner;
using DorbeVex.Library.FileSystem.SmartScanner;
using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.MVP.Presenters;
using DorbeVex.Client.Library.MVP.Views;
using DorbeVex.Client.Library.MVP.Views.Core;

namespace DorbeVex.Client.Library.Wizards.Steps
{
    public class ScannerStep : WizardStep<IBackupsetContext>
    {
        private bool _notFirstRun;

        #region Constructors and Destructors

        public ScannerStep()
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// False while a scan is running, so the step cannot be completed mid-scan.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                return !IsScanning;
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// A running scan is stopped, its settings are cleared with HasChanges reset, and nothing
        /// is saved; otherwise the current settings are saved to the scanner repository.
        /// </summary>
        public override void Submit()
        {
            if (IsScanning)
            {
                SmartScanner.ScanStop();

                SmartScannerSettings.Clear();
                SmartScannerSettings.HasChanges = false;
                return;
            }

            StepContext.ScannerRepository.Save(SmartScannerSettings);
        }

        #endregion

        #region Properties

        public virtual bool IsScanning
        {
            get
            {
                return SmartScanner.IsScanning;
            }
        }

        public bool HasChanges
        {
            get
            {
                return SmartScannerSettings.HasChanges;
            }
            set
            {
                SmartScannerSettings.HasChanges = value;
            }
        }

        public ScanSettingsRepository ScanSettingsRepository
        {
            get
            {
                return StepContext.ScannerRepository;
            }
        }

        public SmartScannerSettings SmartScannerSettings
        {
            get
            {
                return StepContext.Scanner.SmartScannerSettings;
            }
        }

        public SmartScanner SmartScanner
        {
            get
            {
                return StepContext.Scanner;
            }
        }


        public bool DoNotScan
        {
            get
            {
                return SmartScannerSettings.DoNotScan;
            }
            set
            {
                SmartScannerSettings.DoNotScan = value;
                // Turning scanning off also stops a scan in progress; turning it back on starts
                // nothing.
                if (value)
                    SmartScanner.ScanStop();
            }
        }

        public bool NotFirstRun
        {
            get
            {
                // False only when the flag was never set, it is the account's first launch and a
                // scan is running; on any later launch it is true.
                return _notFirstRun || (!StepContext.Account.IsFirstAppLaunch || !IsScanning);
            }
            set
            {
                _notFirstRun = value;
            }
        }

        #endregion

        public override IWizardStepPresenter GetPresenter()
        {
            ViewUserControl<IScannerStepPresenter> view = GetView();
            ScannerStepPresenter presenter = GetPresenterCore();
            view.Presenter = presenter;
            return presenter;
        }

        /// <summary>
        /// Virtual so a derived step can supply its own view and presenter; GetPresenter wires the
        /// two together.
        /// </summary>
        protected virtual ViewUserControl<IScannerStepPresenter> GetView()
        {
            return new ScannerStepView();
        }

        protected virtual ScannerStepPresenter GetPresenterCore()
        {
            return new ScannerStepPresenter(this);
        }
    }
}

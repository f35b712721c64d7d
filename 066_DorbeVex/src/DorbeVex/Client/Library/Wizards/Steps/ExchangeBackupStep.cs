/*
 * Makes the server backup wizard step use an ExchangeBackupStepPresenter, attaching it to the
 * step's view whenever a presenter is requested.
 */
#region Usings
using System.Windows.Forms;
using VALSAFEN.Client.Core;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.MVP.Presenters;
using DorbeVex.Client.Library.MVP;

#endregion

namespace DorbeVex.Client.Library.Wizards.Steps
{
    public class ExchangeBackupStep :
        ServerBackupStep
    {
        #region Public Methods

        public ExchangeBackupStep() 
        {
        }

        #endregion Public Methods

        #region Public Methods Overrides

        protected override ServerBackupStepPresenter GetPresenterCore()
        {
            var view = this.GetView();
            var presenter = new ExchangeBackupStepPresenter(this);
            // The view is given the same instance that is returned, so the view and the base step
            // share one presenter.
            view.Presenter = presenter;
            return presenter;
        } 

        #endregion Public Methods
    }
}

/*
 * Presenter for the MS SQL scheduler step that adds nothing to ServerSchedulerStepPresenter;
 * MsSqlSchedulerStep.GetPresenter creates it and binds it to a ServerSchedulerStepView.
 */
using System.Windows.Forms;
using VALSAFEN.Client.Core.Localization;
using DorbeVex.Client.Library.Core.Impersonation;
using DorbeVex.Client.Library.MVP.Presenters;
using DorbeVex.Client.Library.MVP.Presenters.Core;
using DorbeVex.Client.Library.MVP.Views;
using DorbeVex.Client.Library.MVP.Views.Core;
using DorbeVex.Client.Library.Properties;
using DorbeVex.Client.Library.UI;

namespace DorbeVex.Client.Library.Wizards.Steps
{
    public class MsSqlSchedulerStepPresenter : ServerSchedulerStepPresenter
    {
        #region Constructors and Destructors

        /// <summary>
        /// Passes the step straight to the base presenter.
        /// </summary>
        public MsSqlSchedulerStepPresenter( ServerSchedulerStep serverSchedulerStep ) : base(serverSchedulerStep)
        {
       
        }

        #endregion
    }
}

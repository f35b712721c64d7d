/*
 * Assembles the three-step online recovery wizard for one account. CreateRecoveryBackupWizardForm
 * sizes the form and sets its icon. It creates each step through a virtual creator, gives all
 * three the same text colour, attaches the container built by Global.BuildLoader and adds the
 * steps in order 1, 2, 3. Instance gives one shared factory that is created on first read. Because
 * its setter and the creators are public, a subclass can be installed to supply different steps.
 */
using System.Drawing;

using DorbeVex.Client.Library;
using DorbeVex.Client.Library.Core.User;
using VALSAFEN.Client.Core.AccountManagement.User;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.Backup;
using DorbeVex.Client.Library.UI.OldWizards.Online.Recovery;
using DorbeVex.Common;
using DorbeVex.Client.Library.Tools;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Settings;



namespace DorbeVex.Client.Library.UI.OldWizards.Online
{
    public class OnlineWizardFactory
    {
        #region
        private static OnlineWizardFactory _instance;

        #endregion
        public OnlineWizardFactory()
        {
        }

        #region Creator Members

        /// <summary>
        /// Virtual so that a subclass can supply its own first step for the same account.
        /// </summary>
        public virtual OnlineRecoveryStep1 CreateOnlineRecoveryStep1(Account account)
        {
            return new OnlineRecoveryStep1(account);
        }

        public virtual OnlineRecoveryStep2 CreateOnlineRecoveryStep2(Account account)
        {
            return new OnlineRecoveryStep2(account);
        }

        public virtual OnlineRecoveryStep3 CreateOnlineRecoveryStep3(Account account)
        {
            return new OnlineRecoveryStep3(account);
        }       

        /// <summary>
        /// Every step is built for the same account. The steps are added in the order 1, 2, 3,
        /// after the container has been set on the form.
        /// </summary>
        public virtual WizardForm CreateRecoveryBackupWizardForm(Account account)
        {
            WizardForm wf = new WizardForm();
            wf.Size        = FormSize;
            wf.Icon        = ImageResource.ApplicationIcon;
            
            OnlineRecoveryStep1 rs1 = CreateOnlineRecoveryStep1(account);
            OnlineRecoveryStep2 rs2 = CreateOnlineRecoveryStep2(account);
            OnlineRecoveryStep3 rs3 = CreateOnlineRecoveryStep3(account);

            rs1.ForeColor = ApplicationSettings.TextColor_OnlineRestoreWizard_Container;
            rs2.ForeColor = ApplicationSettings.TextColor_OnlineRestoreWizard_Container;
            rs3.ForeColor = ApplicationSettings.TextColor_OnlineRestoreWizard_Container;

            wf.WizardContainer = CreateWizardContainer();
            wf.Steps.Add(rs1);
            wf.Steps.Add(rs2);
            wf.Steps.Add(rs3);

            return wf;
        }

        
        /// <summary>
        /// Asks the build loader for a new UI on every call and returns only its wizard container.
        /// </summary>
        public BaseWizardContainer CreateWizardContainer()
        {
            return Global.BuildLoader.BuildUi().WizardContainer;
        }        

        #endregion
             
        #region Singleton Pattern
        public static OnlineWizardFactory Instance
        {
            get
            {
                // Creates the factory on first read and stores it for later reads. Assigning null
                // through the setter makes the next read build a new default factory.
                return _instance = _instance ?? CreateInstance();
            }
            set
            {
                _instance = value;
            }
        }

        protected static OnlineWizardFactory CreateInstance()
        {
            return new OnlineWizardFactory();
        }
        #endregion

        /// <summary>
        /// Returns a new 730 by 465 size on each read. CreateRecoveryBackupWizardForm applies it to
        /// the form.
        /// </summary>
        public System.Drawing.Size FormSize
        {
            get
            {
                return new System.Drawing.Size(730, 465);
            }
        }
    }
}

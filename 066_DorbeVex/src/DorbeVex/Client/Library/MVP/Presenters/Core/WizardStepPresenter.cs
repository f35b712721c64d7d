using System;
using System.ComponentModel;
using DorbeVex.Client.Library.MVP.Core;
using DorbeVex.Client.Library.Wizards;

namespace DorbeVex.Client.Library.MVP.Presenters.Core
{
    /// <summary>
    /// What every wizard step presenter shares: its step, its view (set by the view when the
    /// presenter is attached), the step's validity, and property change notices, which the wizard
    /// presenter listens to so the navigation buttons follow the step.
    /// </summary>
    public abstract class WizardStepPresenter<TStep, TView> : IWizardStepPresenter
        where TStep : class, IWizardStep
        where TView : class, IView
    {
        protected WizardStepPresenter(TStep step)
        {
            Step = step;
        }

        public TStep Step { get; private set; }

        public TView View { get; private set; }

        public virtual bool IsValid
        {
            get { return Step.IsValid; }
        }

        public virtual string TextMoveNext
        {
            get { return null; }
        }

        public virtual string WaitMessage
        {
            get { return null; }
        }

        public virtual string Instruction
        {
            get { return null; }
        }

        public virtual string Headline
        {
            get { return null; }
        }

        public virtual bool DoShowLogo
        {
            get { return true; }
        }

        public bool HideWizardNavigationButtons { get; set; }

        public virtual bool HandleException(Exception exception)
        {
            return false;
        }

        public void SetView(IView view)
        {
            View = (TView)view;
        }

        public IView GetView()
        {
            return View;
        }

        public virtual string this[string columnName]
        {
            get { return null; }
        }

        public virtual string Error
        {
            get { return null; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual void Dispose()
        {
        }
    }
}

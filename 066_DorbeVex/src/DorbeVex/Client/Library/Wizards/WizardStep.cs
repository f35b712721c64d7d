using System.ComponentModel;
using DorbeVex.Client.Library.MVP;

namespace DorbeVex.Client.Library.Wizards
{
    /// <summary>
    /// A step of a Wizard that works on the wizard's context seen as TContext (StepContext).
    /// Steps report IsValid changes through PropertyChanged so the wizard enables Next.
    /// </summary>
    public abstract class WizardStep<TContext> : IWizardStep where TContext : class
    {
        private bool isInitialized;
        private bool isSubmitted;

        public abstract bool IsValid { get; }

        public bool IsInitialized
        {
            get { return isInitialized; }
        }

        public bool IsSubmitted
        {
            get { return isSubmitted; }
        }

        public WizardContext Context { get; set; }

        public TContext StepContext
        {
            get { return Context as TContext; }
        }

        public virtual void Init()
        {
            isInitialized = true;
        }

        void IWizardStep.Submit()
        {
            Submit();
            isSubmitted = true;
        }

        public virtual void Submit()
        {
        }

        public abstract IWizardStepPresenter GetPresenter();

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

using System.Collections.Generic;

namespace DorbeVex.Client.Library.Wizards
{
    /// <summary>
    /// The steps of one wizard over one shared context. Moving on submits the current step and
    /// initializes the next one the first time it is reached; finishing submits the last step.
    /// </summary>
    public class Wizard
    {
        private readonly List<IWizardStep> steps;

        public Wizard(WizardContext context, IWizardStep[] steps)
        {
            Context = context;
            this.steps = new List<IWizardStep>(steps);
            if (context != null)
            {
                context.Wizard = this;
            }
            foreach (var step in this.steps)
            {
                step.Context = context;
            }
        }

        public WizardContext Context { get; private set; }

        public IList<IWizardStep> Steps
        {
            get { return steps.AsReadOnly(); }
        }

        public int CurrentIndex { get; private set; }

        public IWizardStep CurrentStep
        {
            get { return steps[CurrentIndex]; }
        }

        public bool IsLastStep
        {
            get { return CurrentIndex == steps.Count - 1; }
        }

        public bool CanMoveBack
        {
            get { return CurrentIndex > 0; }
        }

        public bool CanMoveNext
        {
            get { return !IsLastStep && CurrentStep.IsValid; }
        }

        public bool CanFinish
        {
            get { return IsLastStep && CurrentStep.IsValid; }
        }

        public void Start()
        {
            CurrentIndex = 0;
            InitCurrent();
        }

        public void MoveNext()
        {
            CurrentStep.Submit();
            CurrentIndex++;
            InitCurrent();
        }

        public void MoveBack()
        {
            CurrentIndex--;
            InitCurrent();
        }

        public void Finish()
        {
            CurrentStep.Submit();
        }

        private void InitCurrent()
        {
            if (!CurrentStep.IsInitialized)
            {
                CurrentStep.Init();
            }
        }
    }
}

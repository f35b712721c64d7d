using System;
using System.ComponentModel;
using System.Drawing;
using DorbeVex.Client.Library.MVP.Core;
using DorbeVex.Client.Library.Wizards;

namespace DorbeVex.Client.Library.MVP.Presenters
{
    /// <summary>
    /// Drives a Wizard in an IWizardView: shows the current step's view, moves back and on, and
    /// closes the view with its result when the last step is finished. An error of a step goes to
    /// the step presenter first (HandleException), else the view shows it and the step stays.
    /// </summary>
    public class WizardPresenter : IWizardPresenter
    {
        private readonly Wizard wizard;
        private readonly IPresenterLoader presenterLoader;
        private IWizardView view;
        private IWizardStepPresenter currentStep;
        private IWizardStep shownStep;

        public WizardPresenter(Wizard wizard, IPresenterLoader presenterLoader)
        {
            this.wizard = wizard;
            this.presenterLoader = presenterLoader;
        }

        public Wizard Wizard
        {
            get { return wizard; }
        }

        public bool CanMoveBack
        {
            get { return wizard.CanMoveBack; }
        }

        public bool CanMoveNext
        {
            get { return wizard.CanMoveNext; }
        }

        public bool CanFinish
        {
            get { return wizard.CanFinish; }
        }

        public string TextMoveNext
        {
            get { return currentStep != null ? currentStep.TextMoveNext : null; }
        }

        public string TextMoveBack { get; set; }

        public string TextSubmit { get; set; }

        public bool HideWizardNavigationButtons
        {
            get { return currentStep != null && currentStep.HideWizardNavigationButtons; }
        }

        public Image BackgroundImage
        {
            get { return null; }
        }

        public void SetView(IView view)
        {
            this.view = (IWizardView)view;
        }

        public IView GetView()
        {
            return view;
        }

        public IWizardStepPresenter GetCurrentStep()
        {
            return currentStep;
        }

        public void StartWizard()
        {
            wizard.Start();
            ShowCurrentStep();
        }

        public void InvokeMoveBack()
        {
            if (!CanMoveBack) return;
            wizard.MoveBack();
            ShowCurrentStep();
        }

        public void InvokeMoveNext()
        {
            if (!CanMoveNext) return;
            if (Run(wizard.MoveNext)) ShowCurrentStep();
        }

        public void InvokeFinish()
        {
            if (!CanFinish) return;
            if (!Run(wizard.Finish)) return;
            view.Result = true;
            view.CloseView();
        }

        private bool Run(Action action)
        {
            view.StartWait(currentStep != null ? currentStep.WaitMessage : null);
            try
            {
                action();
                view.StopWait();
                return true;
            }
            catch (Exception exception)
            {
                // The wait line is cleared first, so the error stays shown.
                view.StopWait();
                if (currentStep == null || !currentStep.HandleException(exception))
                {
                    view.ShowError(exception.Message);
                }
                return false;
            }
            finally
            {
                OnPropertyChanged(string.Empty);
            }
        }

        private void ShowCurrentStep()
        {
            if (currentStep != null)
            {
                currentStep.PropertyChanged -= StepPropertyChanged;
            }
            if (shownStep != null)
            {
                shownStep.PropertyChanged -= StepPropertyChanged;
            }
            shownStep = wizard.CurrentStep;
            currentStep = presenterLoader.GetPresenter(shownStep);
            currentStep.PropertyChanged += StepPropertyChanged;
            shownStep.PropertyChanged += StepPropertyChanged;
            view.SetWizardStep(currentStep.GetView());
            OnPropertyChanged(string.Empty);
        }

        private void StepPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(string.Empty);
        }

        public string this[string columnName]
        {
            get { return null; }
        }

        public string Error
        {
            get { return null; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Dispose()
        {
            if (currentStep != null)
            {
                currentStep.PropertyChanged -= StepPropertyChanged;
                currentStep.Dispose();
            }
        }
    }
}

using System;
using System.ComponentModel;
using System.Reflection;

namespace DorbeVex.Client.Library.MVP.Core
{
    /// <summary>
    /// A presenter method exposed as a command; a bool property of the presenter tells whether it can run
    /// and is read again when the presenter reports that property changed.
    /// </summary>
    public class PresenterCommand : IPresenterCommand, INotifyPropertyChanged
    {
        private readonly IPresenter presenter;
        private readonly MethodInfo execute;
        private readonly PropertyInfo canExecute;

        public PresenterCommand(IPresenter presenter, MethodInfo execute, PropertyInfo canExecute)
        {
            this.presenter = presenter;
            this.execute = execute;
            this.canExecute = canExecute;
            if (canExecute != null)
            {
                presenter.PropertyChanged += (s, e) =>
                {
                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == canExecute.Name)
                        OnCanExecuteChanged();
                };
            }
        }

        public bool CanExecute(object parameter)
        {
            return canExecute == null || (bool)canExecute.GetValue(presenter, null);
        }

        public void Execute(object parameter)
        {
            if (!CanExecute(parameter)) return;
            execute.Invoke(presenter, execute.GetParameters().Length == 0 ? null : new[] { parameter });
        }

        public event EventHandler CanExecuteChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnCanExecuteChanged()
        {
            var handler = CanExecuteChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Ties a control (the target) to a presenter command: the subclass runs the command on the
    /// control's event and mirrors the command's state on the control.
    /// </summary>
    public abstract class PresenterCommandBinding
    {
        protected PresenterCommandBinding(object target, PresenterCommand presenterCommand)
        {
            Target = target;
            PresenterCommand = presenterCommand;
            presenterCommand.CanExecuteChanged += (s, e) => OnCommandCanExecuteChanged();
            presenterCommand.PropertyChanged += (s, e) => OnCommandPropertyChanged(e);
            OnCommandCanExecuteChanged();
        }

        public object Target { get; private set; }

        public PresenterCommand PresenterCommand { get; private set; }

        protected void Execute(object parameter)
        {
            PresenterCommand.Execute(parameter);
        }

        protected abstract void OnCommandCanExecuteChanged();

        protected virtual void OnCommandPropertyChanged(PropertyChangedEventArgs e)
        {
        }
    }
}

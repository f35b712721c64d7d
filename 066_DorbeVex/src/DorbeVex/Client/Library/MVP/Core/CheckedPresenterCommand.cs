/*
 * Adds a three-state check flag to a presenter command and raises a change notification for
 * IsChecked only when the value actually changes.
 */
using System.Reflection;

namespace DorbeVex.Client.Library.MVP.Core
{
    public class CheckedPresenterCommand : PresenterCommand
    {
        private bool? isChecked;

        public CheckedPresenterCommand(IPresenter presenter, MethodInfo execute, PropertyInfo canExecute) : base(presenter, execute, canExecute) {}

        public bool? IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked != value)
                {
                    isChecked = value;
                    OnPropertyChanged("IsChecked");
                }
            }
        }

        public void Execute()
        {
            // Flips true to false and false to true; a null (indeterminate) state stays null, so
            // nothing changes and no notification is raised.
            IsChecked = IsChecked.HasValue
                          ? (bool?) !IsChecked.Value
                          : null;
        }
    }
}

using VALSAFEN.Integration.Scheduler2.TaskTimes;
using VALSAFEN.UI.Shared.Infrastructure;

namespace VALSAFEN.UI.Shared.ViewModel
{
    /// <summary>
    /// View model of the schedule editor (SchedulerUc): the schedule being edited, its caption and
    /// which parts of the editor are shown. 039's bare-metal page keeps one for the full and one for
    /// the incremental backup schedule.
    /// </summary>
    public class SchedulerViewModel : ViewModelBase
    {
        private TaskTimeBase _task;
        private string _schedulerFrequencyCaption;
        private bool _showEndTime;
        private bool _showMonthsSelector;

        public TaskTimeBase Task
        {
            get { return _task; }
            set
            {
                _task = value;
                OnPropertyChanged();
            }
        }

        public string SchedulerFrequencyCaption
        {
            get { return _schedulerFrequencyCaption; }
            set
            {
                _schedulerFrequencyCaption = value;
                OnPropertyChanged();
            }
        }

        public bool ShowEndTime
        {
            get { return _showEndTime; }
            set
            {
                _showEndTime = value;
                OnPropertyChanged();
            }
        }

        public bool ShowMonthsSelector
        {
            get { return _showMonthsSelector; }
            set
            {
                _showMonthsSelector = value;
                OnPropertyChanged();
            }
        }
    }
}

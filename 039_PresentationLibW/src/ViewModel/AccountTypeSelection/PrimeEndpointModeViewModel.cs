/*
 * Holds the user's choice between the two PrimeEndpointMode options and passes it to the callback
 * given at construction. The choice lives in one nullable field, and the SelectedMode setter is
 * the single place that changes it. That setter notifies the two option flags and IsValid and
 * re-queries ConfirmCommand. The option flags and SelectModeCommand both route through that
 * setter. ConfirmCommand reports the choice only once one exists, while SelectModeCommand reports
 * it at once on a card click.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using VALSAFEN.Client.Core.Secure.Container;
using System;
using System.Windows.Input;

namespace PresentationLibW.ViewModel.AccountTypeSelection
{
    /// <summary>
    /// The protection mode choice the user commits to before any keys are
    /// generated. The chosen mode is handed to the confirm callback.
    /// </summary>
    public sealed class PrimeEndpointModeViewModel : NotificationObject
    {
        /// <summary>
        /// Required, so both commands can invoke it without a null check.
        /// </summary>
        private readonly Action<PrimeEndpointMode> _onConfirm;
        /// <summary>
        /// Null means no choice yet; IsValid and ConfirmCommand's can-execute check both depend on
        /// this.
        /// </summary>
        private PrimeEndpointMode? _selectedMode;

        public PrimeEndpointModeViewModel(Action<PrimeEndpointMode> onConfirm)
        {
            if (onConfirm == null)
            {
                throw new ArgumentNullException("onConfirm");
            }
            _onConfirm = onConfirm;
        }

        /// <summary>Null until the user picks an option.</summary>
        public PrimeEndpointMode? SelectedMode
        {
            get
            {
                return _selectedMode;
            }
            set
            {
                // Skipping an unchanged value avoids repeated notifications and needless
                // re-querying of the confirm command.
                if (_selectedMode == value)
                {
                    return;
                }
                _selectedMode = value;
                OnPropertyChanged("SelectedMode");
                OnPropertyChanged("IsConvenientSelected");
                OnPropertyChanged("IsStrictSelected");
                OnPropertyChanged("IsValid");

                // The confirm command is built lazily, so it may not exist yet. When it does exist
                // it must re-query IsValid, because the result may have just changed, e.g. from
                // null to Strict enables it.
                DelegateCommandBase confirm = _confirmCommand as DelegateCommand;
                if (confirm != null)
                {
                    confirm.RaiseCanExecuteChanged();
                }
            }
        }

        public bool IsConvenientSelected
        {
            get
            {
                return _selectedMode == PrimeEndpointMode.Convenient;
            }
            set
            {
                // A false write is ignored, so unticking this option never clears the choice; only
                // selecting the other option changes it.
                if (value && _selectedMode != PrimeEndpointMode.Convenient)
                {
                    SelectedMode = PrimeEndpointMode.Convenient;
                }
            }
        }

        public bool IsStrictSelected
        {
            get
            {
                return _selectedMode == PrimeEndpointMode.Strict;
            }
            set
            {
                if (value && _selectedMode != PrimeEndpointMode.Strict)
                {
                    SelectedMode = PrimeEndpointMode.Strict;
                }
            }
        }

        public bool IsValid
        {
            get
            {
                return _selectedMode != null;
            }
        }

        private ICommand _confirmCommand;
        public ICommand ConfirmCommand
        {
            get
            {
                if (_confirmCommand == null)
                {
                    // Created on first read and cached, so the SelectedMode setter can find and
                    // signal this same instance.
                    _confirmCommand = new DelegateCommand(
                        () =>
                        {
                            // CanExecuteMethod (IsValid) already guarantees a
                            // non-null Value by the time this delegate runs
                            _onConfirm(_selectedMode.Value);
                        },
                        () => IsValid);
                }
                return _confirmCommand;
            }
        }

        private ICommand _selectModeCommand;
        /// <summary>
        /// The per-option cards' single click target — accepts the
        /// <see cref="PrimeEndpointMode"/> itself as the command parameter or
        /// the mode's name as a string.
        /// </summary>
        public ICommand SelectModeCommand
        {
            get
            {
                if (_selectModeCommand == null)
                {
                    _selectModeCommand = new DelegateCommand<object>(
                        arg =>
                        {
                            PrimeEndpointMode? mode;
                            if (arg is PrimeEndpointMode)
                            {
                                mode = (PrimeEndpointMode)arg;
                            }
                            else
                            {
                                string label = arg as string;
                                PrimeEndpointMode parsed;
                                // Enum.TryParse without an ignore-case flag is case-sensitive, so
                                // "Strict" parses but "strict" gives null. A null or non-string
                                // argument also gives null.
                                mode = (label != null && Enum.TryParse(label, out parsed)) ? parsed : (PrimeEndpointMode?)null;
                            }
                            // An unrecognised argument leaves both the selection and the callback
                            // untouched.
                            if (mode == null)
                            {
                                return;
                            }
                            // Setting through the property first keeps the option flags and
                            // IsValid in sync before the callback runs.
                            SelectedMode = mode;

                            // choosing a card is itself the confirmation
                            _onConfirm(mode.Value);
                        });
                }
                return _selectModeCommand;
            }
        }
    }
}

/*
 * Base view model for screens that ask for a PIN. It holds the bindable visibility, header and
 * info text, and exposes an error for the PIN through IDataErrorInfo, using a message supplied by
 * the subclass. Subclasses raise ActionStarted and ActionCompleted around their work. RunAction
 * runs work on a pool thread and returns any exception as the task result, which can be passed to
 * OnActionCompleted. CreateSafeAction wraps async work so that its exceptions are logged through
 * GetLog.
 */
using Microsoft.Practices.Prism.ViewModel;
using Operations.Logger;
using PresentationLibW.ViewModel.FormattedTextBlockInlines;
using VALSAFEN.Client.Core.Localization;
using VALSAFEN.SharedEverywhere;
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace PresentationLibW.ViewModel
{
    public abstract class BaseAuthViewModel : NotificationObject, IDataErrorInfo
    {
        private string _pin;
        private bool _isVisible;
        private string _header;
        private System.Collections.Generic.IEnumerable<IFormattedTextBlockInline> _infoInlines;

        public event EventHandler ActionStarted;
        public event ActionCompletedHandler ActionCompleted;


        protected abstract ILog GetLog();
        protected abstract string GetValidatePinErrorMessage();

        protected void OnActionStarted()
        {
            ActionStarted?.Invoke(this, EventArgs.Empty);
        }

        protected void OnActionCompleted(Exception ex)
        {
            ActionCompleted?.Invoke(ex);
        }

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    OnPropertyChanged(() => IsVisible);
                }

            }
        }

        public string Header
        {
            get => _header;
            set
            {
                if (_header != value)
                {
                    _header = value;
                    OnPropertyChanged(() => Header);
                }
            }
        }

        public System.Collections.Generic.IEnumerable<IFormattedTextBlockInline> InfoInlines
        {
            get => _infoInlines;
            set
            {
                _infoInlines = value;
                OnPropertyChanged(() => InfoInlines);
            }
        }

        /// <summary>
        /// Setting Pin notifies IsLoginEnabled rather than Pin, because the login button's state
        /// depends on the PIN. Assigning the same value raises nothing.
        /// </summary>
        public string Pin
        {
            get => _pin;
            set
            {
                if (_pin != value)
                {
                    _pin = value;
                    OnPropertyChanged(() => IsLoginEnabled);
                }
            }
        }

        /// <summary>
        /// Subclasses can override this to add more conditions; by default it is true exactly when
        /// the PIN passes IsMfaPin.
        /// </summary>
        public virtual bool IsLoginEnabled => IsValid;

        public bool IsValid => _pin.IsMfaPin();

        /// <summary>
        /// Writes the field directly rather than through the setter, so both Pin and IsLoginEnabled
        /// are notified even when the PIN was already null.
        /// </summary>
        public void ResetPin()
        {
            _pin = null;
            OnPropertyChanged(() => Pin);
            OnPropertyChanged(() => IsLoginEnabled);
        }
        public string Error { get; } = string.Empty;
        /// <summary>
        /// Only "Pin" is validated. A null PIN returns no error, so a field the user has not
        /// touched is not flagged, while a non-null PIN that fails IsMfaPin gets the subclass
        /// message. Every other property name returns null.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                switch (propertyName)
                {
                    case "Pin":
                        if (_pin == null)
                        {
                            return null;
                        }

                        if (!Pin.IsMfaPin())
                        {
                            return GetValidatePinErrorMessage();
                        }

                        break;
                }

                return null;
            }
        }

        /// <summary>
        /// The returned Action wraps an async lambda that nobody can await, so exceptions from func
        /// are caught and logged here instead of reaching the caller.
        /// </summary>
        protected Action CreateSafeAction(Func<Task> func)
        {
            return new Action(async () =>
           {
               try
               {
                   await func();
               }
               catch (Exception e)
               {
                   GetLog().Error(e);
               }
           });
        }

        /// <summary>
        /// The task result is null on success, including when action is null, or the caught
        /// exception after it has been logged. The application culture is set on the pool thread
        /// first, so the action runs under it.
        /// </summary>
        protected Task<Exception> RunAction(Action action)
        {
            return Task.Run(() =>
            {
                LocalizationManager.SetAppCultureToCurrentThread();
                try
                {
                    action?.Invoke();
                    return null;
                }
                catch (Exception e)
                {
                    GetLog().Error(e);
                    return e;
                }
            });
        }
    }
}

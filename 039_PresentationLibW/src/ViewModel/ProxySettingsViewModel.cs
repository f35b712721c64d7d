/*
 * Lets a user edit the proxy settings held by the InternetSettings singleton and save them. The
 * constructor copies the stored address, port, credentials and enable flag into editable fields.
 * Each setter clears the save-success flag and re-raises IsEnabled, so the view re-checks
 * validity. Validity comes from two places: IsValid gates saving, and the IDataErrorInfo indexer
 * gives a message for each field. The Save command writes the settings on a background task and
 * toggles IsIdle around the work. It reports the outcome through ActionStarted and
 * ActionCompleted, passing null on success or the caught exception on failure.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using PresentationLibW.ViewModel;
using VALSAFEN.Client.Core.Internet;
using VALSAFEN.Client.Core.Localization;
using System.Text.RegularExpressions;
using Extensions = VALSAFEN.Contracts.Pelnotia.Extensions;
using VALSAFEN.Client.Core.Settings;

namespace PresentationLibW.ViewModel
{
    public class ProxySettingsViewModel : NotificationObject, IProxySettingsViewModel, ILoginModuleViewModel, IDataErrorInfo
    {
        /// <summary>
        /// The same shared instance is read in the constructor and written by Save, so saving
        /// changes the process-wide settings directly.
        /// </summary>
        private readonly InternetSettings _settings;

        private bool _isVisible;

        private String _address;
        private String _user;
        private String _port;
        private String _password;
        private Boolean _proxyEnable;

        /// <summary>
        /// Both events start with empty handlers, so Save can raise them without checking for null
        /// subscribers.
        /// </summary>
        public event EventHandler ActionStarted = (d, e) => { };
        public event ActionCompletedHandler ActionCompleted = (d) => { };

        private readonly Regex _addressRegex = new Regex(@"\b(?:(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.){3}(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\b");
        public ProxySettingsViewModel()
        {
            _settings = InternetSettings.Instance;
            // An empty stored address becomes null, and the indexer reports no error for a null
            // address.
            _address = !String.IsNullOrEmpty(_settings.Address) ? _settings.Address : null;
            _user = _settings.SecureUser.ToInsecureString();
            // A stored port of zero or less is shown as an empty field rather than as a number.
            _port = _settings.Port > 0 ? _settings.Port.ToString(CultureInfo.InvariantCulture) : null;
            _password = _settings.SecurePassword.ToInsecureString();

            _proxyEnable = _settings.ProxyEnable;
        }        

        public bool ProxyEnable
        {
            get { return _proxyEnable; }
            set
            {
                if (_proxyEnable != value)
                {
                    _proxyEnable = value;
                    ShowSaveSuccess = false;

                    // Address, Port and User are re-raised because the indexer returns no errors
                    // while the proxy is off. Toggling the flag makes bound views ask for those
                    // errors again.
                    this.OnPropertyChanged(() => ProxyEnable);
                    this.OnPropertyChanged(() => Address);
                    this.OnPropertyChanged(() => Port);
                    this.OnPropertyChanged(() => User);
                    this.OnPropertyChanged(() => IsEnabled);
                }
            }
        }

        public String Address
        {
            get { return _address; }
            set
            {
                if (_address != value)
                {
                    _address = value;
                    // Any edit hides the earlier success indicator. IsEnabled is re-raised because
                    // IsValid depends on this value.
                    ShowSaveSuccess = false;
                    this.OnPropertyChanged(() => Address);
                    this.OnPropertyChanged(() => IsEnabled);
                }
            }
        }

        public String Port
        {
            get { return _port; }
            set
            {
                if (_port != value)
                {
                    _port = value;
                    ShowSaveSuccess = false;
                    this.OnPropertyChanged(() => Port);
                    this.OnPropertyChanged(() => IsEnabled);
                }
            }
        }

        public String User
        {
            get { return _user; }
            set
            {
                if (_user != value)
                {
                    _user = value;
                    ShowSaveSuccess = false;
                    this.OnPropertyChanged(() => User);
                    this.OnPropertyChanged(() => IsEnabled);
                }
            }
        }

        public String Password
        {
            get { return _password; }
            set
            {
                if (_password != value)
                {
                    _password = value;
                    ShowSaveSuccess = false;
                    this.OnPropertyChanged(() => Password);
                    this.OnPropertyChanged(() => IsEnabled);
                }
            }
        }

        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }

            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    this.OnPropertyChanged(() => IsVisible);
                }
            }
        }

        public bool IsValid
        {
            get { return !ProxyEnable || (PortIsValid() && AddressIsValid() && CredsIsValid()); }
        }

        private bool PortIsValid()
        {
            int port;
            // TryParse rejects text that is not a number or does not fit in an int before the
            // range check runs.
            return !Port.IsNullOrEmpty() && Int32.TryParse(Port, out port) && Extensions.Between(port, 1, 65535);
        }

        private bool AddressIsValid()
        {
            return !Address.IsNullOrEmpty() && _addressRegex.IsMatch(Address);
        }

        private bool CredsIsValid()
        {
            // Credentials are valid only as a pair: both empty or both filled. A user name without
            // a password, or the reverse, is invalid.
            return (_user.IsNullOrEmpty() && _password.IsNullOrEmpty())
                   || (!_user.IsNullOrEmpty() && !_password.IsNullOrEmpty());
        }

        /// <summary>
        /// True while no save is running. Save sets it false on the worker and true again in the
        /// continuation.
        /// </summary>
        private bool _isIdle = true;

        public DelegateCommand Save
        {
            get
            {
                // A new command is built on every read of the property. It has no can-execute
                // predicate, so IsEnabled is the only gate this class exposes.
                return new DelegateCommand(() =>
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            // The worker thread is given the application culture, so
                            // culture-dependent work done here matches the UI thread.
                            LocalizationManager.SetAppCultureToCurrentThread();

                            ActionStarted(null, EventArgs.Empty);
                            IsIdle = false;
                            _settings.Address = Address;
                            // User and password are stored even when the proxy is disabled.
                            _settings.SecureUser = User.ToSecureString();
                            _settings.SecurePassword = Password.ToSecureString();
                            // An empty or invalid port (possible while the proxy is off) leaves the
                            // stored port unchanged rather than resetting it.
                            if (PortIsValid())
                            {
                                _settings.Port = int.Parse(Port);
                            }
                            _settings.ProxyEnable = ProxyEnable;
                            // The proxy is applied before it is persisted. If ApplyProxy throws,
                            // Save is skipped and the exception becomes the task result.
                            _settings.ApplyProxy();
                            _settings.Save();
                            return null;
                        }
                        catch (Exception e)
                        {
                            // The exception is logged and returned instead of rethrown, so the
                            // continuation can read task.Result without it throwing.
                            SysLog.Error(e);
                            return e;
                        }
                    }).ContinueWith((task) =>
                    {
                        // The continuation runs after either outcome and restores IsIdle first.
                        // The success indicator is shown only when the result is null.
                        IsIdle = true;
                        ActionCompleted(task.Result);
                        if (task.Result == null)
                        {
                            ShowSaveSuccess = true;
                        }
                    })
                    );
            }
        }

        public bool IsEnabled
        {
            // Saving is offered only when the input is valid and no save is in progress.
            get { return IsValid && IsIdle; }
        }

        public bool IsIdle
        {
            get
            {
                return _isIdle;
            }
            private set
            {
                if (_isIdle != value)
                {
                    _isIdle = value;
                    this.OnPropertyChanged(() => IsIdle);

                    this.OnPropertyChanged(() => IsEnabled);
                }
            }
        }

        private bool _showSaveSuccess;

        public bool ShowSaveSuccess
        {
            get { return _showSaveSuccess; }
            private set
            {
                if (_showSaveSuccess != value)
                {
                    _showSaveSuccess = value;
                    this.OnPropertyChanged(() => ShowSaveSuccess);
                }
            }
        }

        public string this[string propertyName]
        {
            get
            {
                // While the proxy is off, no field reports an error.
                if (!ProxyEnable)
                    return null;

                if (propertyName == "Port")
                {
                    // A null port is not flagged, but an empty string fails TryParse. "", "abc"
                    // and "0" all get the negative-port message, and "70000" gets the maximum-port
                    // message.
                    if (Port == null)
                        return null;

                    int port;
                    if (!int.TryParse(Port, out port) || port <= 0)
                        return DorbeVex.Client.Library.Properties.Resources.
                                   InternetSettingsPresenter_CreateValidationRules_Port_cannot_be_negative;

                    if (port > 65535)
                        return DorbeVex.Client.Library.Properties.Resources.
                                   InternetSettingsPresenter_CreateValidationRules_Maximum_valid_port_number_is_65535;
                }

                if (propertyName == "User")
                {
                    // A null user has no message, while an empty string does. The password is not
                    // checked here, although IsValid requires it whenever a user name is set.
                    if (User == null)
                        return null;

                    if (string.IsNullOrEmpty(User))
                        return DorbeVex.Client.Library.Properties.Resources.
                                   InternetSettingsPresenter_CreateValidationRules_User_name_should_be_specified;
                }

                if (propertyName == "Address")
                {
                    if (Address == null)
                        return null;

                    // The address is judged only by the unanchored regex, the same test
                    // AddressIsValid applies.
                    if (!_addressRegex.IsMatch(Address))
                        return DorbeVex.Client.Library.Properties.Resources.
                                   InternetSettingsPresenter_CreateValidationRules_Proxy_Address_should_be_a_valid_IP_address_;
                }

                return null;
            }
        }

        public string Error { get; private set; }
    }
}

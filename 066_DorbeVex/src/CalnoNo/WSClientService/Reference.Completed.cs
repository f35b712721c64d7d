// The event types of this web service proxy that the generator writes beside it (the
// first commit holds the proxy without them): one delegate and results class per call.
namespace CalnoNo.WSClientService {
    using UserAccountStatus = VALSAFEN.Contracts.Pelnotia.UserAccount.UserAccountStatus;

    public delegate void AuthenticateCompletedEventHandler(object sender, AuthenticateCompletedEventArgs e);

    public delegate void GetAccountInfoCompletedEventHandler(object sender, GetAccountInfoCompletedEventArgs e);

    public partial class GetAccountInfoCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        internal GetAccountInfoCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public ResultCode Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((ResultCode)(this.results[0]));
            }
        }

        public NameValuePair[] accountInfo {
            get {
                this.RaiseExceptionIfNecessary();
                return ((NameValuePair[])(this.results[1]));
            }
        }
    }

    public delegate void GetAccountUsedSpaceCompletedEventHandler(object sender, GetAccountUsedSpaceCompletedEventArgs e);

    public partial class GetAccountUsedSpaceCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        internal GetAccountUsedSpaceCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public ResultCode Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((ResultCode)(this.results[0]));
            }
        }

        public long usedSpaceInKB {
            get {
                this.RaiseExceptionIfNecessary();
                return ((long)(this.results[1]));
            }
        }
    }

    public delegate void IsUpdateAvailableCompletedEventHandler(object sender, IsUpdateAvailableCompletedEventArgs e);

    public partial class IsUpdateAvailableCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        internal IsUpdateAvailableCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public ResultCode Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((ResultCode)(this.results[0]));
            }
        }

        public bool isUpdateAvailable1 {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[1]));
            }
        }

        public string urlToDownload {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[2]));
            }
        }

        public string md5 {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[3]));
            }
        }

        public string latestVersionNumber {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[4]));
            }
        }

        public bool isCumpulsoryUpdate {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[5]));
            }
        }
    }

    public delegate void GetAccountSharesCompletedEventHandler(object sender, GetAccountSharesCompletedEventArgs e);

    public partial class GetAccountSharesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        internal GetAccountSharesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public ResultCode Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((ResultCode)(this.results[0]));
            }
        }

        public NameValuePair[][] shares {
            get {
                this.RaiseExceptionIfNecessary();
                return ((NameValuePair[][])(this.results[1]));
            }
        }
    }

    public delegate void ShareFileCompletedEventHandler(object sender, ShareFileCompletedEventArgs e);

    public partial class ShareFileCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        internal ShareFileCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public ResultCode Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((ResultCode)(this.results[0]));
            }
        }

        public string shareFileURL {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[1]));
            }
        }
    }

    public delegate void ShareFolderCompletedEventHandler(object sender, ShareFolderCompletedEventArgs e);

    public partial class ShareFolderCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        internal ShareFolderCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public ResultCode Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((ResultCode)(this.results[0]));
            }
        }

        public string shareFolderURL {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[1]));
            }
        }
    }

    public delegate void UnshareFileCompletedEventHandler(object sender, UnshareFileCompletedEventArgs e);

    public partial class UnshareFileCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        internal UnshareFileCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public ResultCode Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((ResultCode)(this.results[0]));
            }
        }
    }

    public delegate void UnshareFolderCompletedEventHandler(object sender, UnshareFolderCompletedEventArgs e);

    public partial class UnshareFolderCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        internal UnshareFolderCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public ResultCode Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((ResultCode)(this.results[0]));
            }
        }
    }
}

#pragma warning disable 1591

namespace CalnoNo.WSClientService {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using UserAccountStatus = VALSAFEN.Contracts.Pelnotia.UserAccount.UserAccountStatus;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1434")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ClientServiceSoap", Namespace="filevault.example")]
    public class ClientService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback AuthenticateOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAccountInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAccountUsedSpaceOperationCompleted;
        
        private System.Threading.SendOrPostCallback IsUpdateAvailableOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAccountSharesOperationCompleted;
        
        private System.Threading.SendOrPostCallback ShareFileOperationCompleted;
        
        private System.Threading.SendOrPostCallback ShareFolderOperationCompleted;
        
        private System.Threading.SendOrPostCallback UnshareFileOperationCompleted;
        
        private System.Threading.SendOrPostCallback UnshareFolderOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        /// <remarks/>
        public ClientService() {
            this.Url = global::CalnoNo.Properties.Settings.Default.CalnoNo_WSClientService_ClientService;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public event AuthenticateCompletedEventHandler AuthenticateCompleted;
        
        /// <remarks/>
        public event GetAccountInfoCompletedEventHandler GetAccountInfoCompleted;
        
        /// <remarks/>
        public event GetAccountUsedSpaceCompletedEventHandler GetAccountUsedSpaceCompleted;
        
        /// <remarks/>
        public event IsUpdateAvailableCompletedEventHandler IsUpdateAvailableCompleted;
        
        /// <remarks/>
        public event GetAccountSharesCompletedEventHandler GetAccountSharesCompleted;
        
        /// <remarks/>
        public event ShareFileCompletedEventHandler ShareFileCompleted;
        
        /// <remarks/>
        public event ShareFolderCompletedEventHandler ShareFolderCompleted;
        
        /// <remarks/>
        public event UnshareFileCompletedEventHandler UnshareFileCompleted;
        
        /// <remarks/>
        public event UnshareFolderCompletedEventHandler UnshareFolderCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("filevault.example/Authenticate", RequestNamespace="filevault.example", ResponseNamespace="filevault.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResultCode Authenticate(string userName, string password, out UserAccountStatus accountStatus, out string backupServerName) {
            object[] results = this.Invoke("Authenticate", new object[] {
                        userName,
                        password});
            accountStatus = ((UserAccountStatus)(results[1]));
            backupServerName = ((string)(results[2]));
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginAuthenticate(string userName, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Authenticate", new object[] {
                        userName,
                        password}, callback, asyncState);
        }
        
        /// <remarks/>
        public ResultCode EndAuthenticate(System.IAsyncResult asyncResult, out UserAccountStatus accountStatus, out string backupServerName) {
            object[] results = this.EndInvoke(asyncResult);
            accountStatus = ((UserAccountStatus)(results[1]));
            backupServerName = ((string)(results[2]));
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public void AuthenticateAsync(string userName, string password) {
            this.AuthenticateAsync(userName, password, null);
        }
        
        /// <remarks/>
        public void AuthenticateAsync(string userName, string password, object userState) {
            if ((this.AuthenticateOperationCompleted == null)) {
                this.AuthenticateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAuthenticateOperationCompleted);
            }
            this.InvokeAsync("Authenticate", new object[] {
                        userName,
                        password}, this.AuthenticateOperationCompleted, userState);
        }
        
        private void OnAuthenticateOperationCompleted(object arg) {
            if ((this.AuthenticateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AuthenticateCompleted(this, new AuthenticateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("filevault.example/GetAccountInfo", RequestNamespace="filevault.example", ResponseNamespace="filevault.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResultCode GetAccountInfo(string userName, string password, out NameValuePair[] accountInfo) {
            object[] results = this.Invoke("GetAccountInfo", new object[] {
                        userName,
                        password});
            accountInfo = ((NameValuePair[])(results[1]));
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetAccountInfo(string userName, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetAccountInfo", new object[] {
                        userName,
                        password}, callback, asyncState);
        }
        
        /// <remarks/>
        public ResultCode EndGetAccountInfo(System.IAsyncResult asyncResult, out NameValuePair[] accountInfo) {
            object[] results = this.EndInvoke(asyncResult);
            accountInfo = ((NameValuePair[])(results[1]));
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public void GetAccountInfoAsync(string userName, string password) {
            this.GetAccountInfoAsync(userName, password, null);
        }
        
        /// <remarks/>
        public void GetAccountInfoAsync(string userName, string password, object userState) {
            if ((this.GetAccountInfoOperationCompleted == null)) {
                this.GetAccountInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAccountInfoOperationCompleted);
            }
            this.InvokeAsync("GetAccountInfo", new object[] {
                        userName,
                        password}, this.GetAccountInfoOperationCompleted, userState);
        }
        
        private void OnGetAccountInfoOperationCompleted(object arg) {
            if ((this.GetAccountInfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAccountInfoCompleted(this, new GetAccountInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("filevault.example/GetAccountUsedSpace", RequestNamespace="filevault.example", ResponseNamespace="filevault.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResultCode GetAccountUsedSpace(string userName, string password, out long usedSpaceInKB) {
            object[] results = this.Invoke("GetAccountUsedSpace", new object[] {
                        userName,
                        password});
            usedSpaceInKB = ((long)(results[1]));
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetAccountUsedSpace(string userName, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetAccountUsedSpace", new object[] {
                        userName,
                        password}, callback, asyncState);
        }
        
        /// <remarks/>
        public ResultCode EndGetAccountUsedSpace(System.IAsyncResult asyncResult, out long usedSpaceInKB) {
            object[] results = this.EndInvoke(asyncResult);
            usedSpaceInKB = ((long)(results[1]));
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public void GetAccountUsedSpaceAsync(string userName, string password) {
            this.GetAccountUsedSpaceAsync(userName, password, null);
        }
        
        /// <remarks/>
        public void GetAccountUsedSpaceAsync(string userName, string password, object userState) {
            if ((this.GetAccountUsedSpaceOperationCompleted == null)) {
                this.GetAccountUsedSpaceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAccountUsedSpaceOperationCompleted);
            }
            this.InvokeAsync("GetAccountUsedSpace", new object[] {
                        userName,
                        password}, this.GetAccountUsedSpaceOperationCompleted, userState);
        }
        
        private void OnGetAccountUsedSpaceOperationCompleted(object arg) {
            if ((this.GetAccountUsedSpaceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAccountUsedSpaceCompleted(this, new GetAccountUsedSpaceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("filevault.example/IsUpdateAvailable", RequestNamespace="filevault.example", ResponseNamespace="filevault.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResultCode IsUpdateAvailable(string currentVersionNumber, string customerTypeCode, [System.Xml.Serialization.XmlElementAttribute("isUpdateAvailable")] out bool isUpdateAvailable1, out string urlToDownload, out string md5, out string latestVersionNumber, out bool isCumpulsoryUpdate) {
            object[] results = this.Invoke("IsUpdateAvailable", new object[] {
                        currentVersionNumber,
                        customerTypeCode});
            isUpdateAvailable1 = ((bool)(results[1]));
            urlToDownload = ((string)(results[2]));
            md5 = ((string)(results[3]));
            latestVersionNumber = ((string)(results[4]));
            isCumpulsoryUpdate = ((bool)(results[5]));
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginIsUpdateAvailable(string currentVersionNumber, string customerTypeCode, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("IsUpdateAvailable", new object[] {
                        currentVersionNumber,
                        customerTypeCode}, callback, asyncState);
        }
        
        /// <remarks/>
        public ResultCode EndIsUpdateAvailable(System.IAsyncResult asyncResult, out bool isUpdateAvailable1, out string urlToDownload, out string md5, out string latestVersionNumber, out bool isCumpulsoryUpdate) {
            object[] results = this.EndInvoke(asyncResult);
            isUpdateAvailable1 = ((bool)(results[1]));
            urlToDownload = ((string)(results[2]));
            md5 = ((string)(results[3]));
            latestVersionNumber = ((string)(results[4]));
            isCumpulsoryUpdate = ((bool)(results[5]));
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public void IsUpdateAvailableAsync(string currentVersionNumber, string customerTypeCode) {
            this.IsUpdateAvailableAsync(currentVersionNumber, customerTypeCode, null);
        }
        
        /// <remarks/>
        public void IsUpdateAvailableAsync(string currentVersionNumber, string customerTypeCode, object userState) {
            if ((this.IsUpdateAvailableOperationCompleted == null)) {
                this.IsUpdateAvailableOperationCompleted = new System.Threading.SendOrPostCallback(this.OnIsUpdateAvailableOperationCompleted);
            }
            this.InvokeAsync("IsUpdateAvailable", new object[] {
                        currentVersionNumber,
                        customerTypeCode}, this.IsUpdateAvailableOperationCompleted, userState);
        }
        
        private void OnIsUpdateAvailableOperationCompleted(object arg) {
            if ((this.IsUpdateAvailableCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.IsUpdateAvailableCompleted(this, new IsUpdateAvailableCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("filevault.example/GetAccountShares", RequestNamespace="filevault.example", ResponseNamespace="filevault.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResultCode GetAccountShares(string userName, string password, string serverName, [System.Xml.Serialization.XmlArrayItemAttribute(NestingLevel=1)] [System.Xml.Serialization.XmlArrayItemAttribute("ArrayOfNameValuePair")] out NameValuePair[][] shares) {
            object[] results = this.Invoke("GetAccountShares", new object[] {
                        userName,
                        password,
                        serverName});
            shares = ((NameValuePair[][])(results[1]));
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetAccountShares(string userName, string password, string serverName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetAccountShares", new object[] {
                        userName,
                        password,
                        serverName}, callback, asyncState);
        }
        
        /// <remarks/>
        public ResultCode EndGetAccountShares(System.IAsyncResult asyncResult, out NameValuePair[][] shares) {
            object[] results = this.EndInvoke(asyncResult);
            shares = ((NameValuePair[][])(results[1]));
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public void GetAccountSharesAsync(string userName, string password, string serverName) {
            this.GetAccountSharesAsync(userName, password, serverName, null);
        }
        
        /// <remarks/>
        public void GetAccountSharesAsync(string userName, string password, string serverName, object userState) {
            if ((this.GetAccountSharesOperationCompleted == null)) {
                this.GetAccountSharesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAccountSharesOperationCompleted);
            }
            this.InvokeAsync("GetAccountShares", new object[] {
                        userName,
                        password,
                        serverName}, this.GetAccountSharesOperationCompleted, userState);
        }
        
        private void OnGetAccountSharesOperationCompleted(object arg) {
            if ((this.GetAccountSharesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAccountSharesCompleted(this, new GetAccountSharesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("filevault.example/ShareFile", RequestNamespace="filevault.example", ResponseNamespace="filevault.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResultCode ShareFile(string userName, string password, string serverName, string shareeName, string shareeEmails, string shareeUserName, int fileID, int fileVersionID, out string shareFileURL) {
            object[] results = this.Invoke("ShareFile", new object[] {
                        userName,
                        password,
                        serverName,
                        shareeName,
                        shareeEmails,
                        shareeUserName,
                        fileID,
                        fileVersionID});
            shareFileURL = ((string)(results[1]));
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginShareFile(string userName, string password, string serverName, string shareeName, string shareeEmails, string shareeUserName, int fileID, int fileVersionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ShareFile", new object[] {
                        userName,
                        password,
                        serverName,
                        shareeName,
                        shareeEmails,
                        shareeUserName,
                        fileID,
                        fileVersionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public ResultCode EndShareFile(System.IAsyncResult asyncResult, out string shareFileURL) {
            object[] results = this.EndInvoke(asyncResult);
            shareFileURL = ((string)(results[1]));
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public void ShareFileAsync(string userName, string password, string serverName, string shareeName, string shareeEmails, string shareeUserName, int fileID, int fileVersionID) {
            this.ShareFileAsync(userName, password, serverName, shareeName, shareeEmails, shareeUserName, fileID, fileVersionID, null);
        }
        
        /// <remarks/>
        public void ShareFileAsync(string userName, string password, string serverName, string shareeName, string shareeEmails, string shareeUserName, int fileID, int fileVersionID, object userState) {
            if ((this.ShareFileOperationCompleted == null)) {
                this.ShareFileOperationCompleted = new System.Threading.SendOrPostCallback(this.OnShareFileOperationCompleted);
            }
            this.InvokeAsync("ShareFile", new object[] {
                        userName,
                        password,
                        serverName,
                        shareeName,
                        shareeEmails,
                        shareeUserName,
                        fileID,
                        fileVersionID}, this.ShareFileOperationCompleted, userState);
        }
        
        private void OnShareFileOperationCompleted(object arg) {
            if ((this.ShareFileCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ShareFileCompleted(this, new ShareFileCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("filevault.example/ShareFolder", RequestNamespace="filevault.example", ResponseNamespace="filevault.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResultCode ShareFolder(string userName, string password, string serverName, string shareeName, string shareeEmails, string shareeUserName, string systemName, string folderPath, out string shareFolderURL) {
            object[] results = this.Invoke("ShareFolder", new object[] {
                        userName,
                        password,
                        serverName,
                        shareeName,
                        shareeEmails,
                        shareeUserName,
                        systemName,
                        folderPath});
            shareFolderURL = ((string)(results[1]));
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginShareFolder(string userName, string password, string serverName, string shareeName, string shareeEmails, string shareeUserName, string systemName, string folderPath, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ShareFolder", new object[] {
                        userName,
                        password,
                        serverName,
                        shareeName,
                        shareeEmails,
                        shareeUserName,
                        systemName,
                        folderPath}, callback, asyncState);
        }
        
        /// <remarks/>
        public ResultCode EndShareFolder(System.IAsyncResult asyncResult, out string shareFolderURL) {
            object[] results = this.EndInvoke(asyncResult);
            shareFolderURL = ((string)(results[1]));
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public void ShareFolderAsync(string userName, string password, string serverName, string shareeName, string shareeEmails, string shareeUserName, string systemName, string folderPath) {
            this.ShareFolderAsync(userName, password, serverName, shareeName, shareeEmails, shareeUserName, systemName, folderPath, null);
        }
        
        /// <remarks/>
        public void ShareFolderAsync(string userName, string password, string serverName, string shareeName, string shareeEmails, string shareeUserName, string systemName, string folderPath, object userState) {
            if ((this.ShareFolderOperationCompleted == null)) {
                this.ShareFolderOperationCompleted = new System.Threading.SendOrPostCallback(this.OnShareFolderOperationCompleted);
            }
            this.InvokeAsync("ShareFolder", new object[] {
                        userName,
                        password,
                        serverName,
                        shareeName,
                        shareeEmails,
                        shareeUserName,
                        systemName,
                        folderPath}, this.ShareFolderOperationCompleted, userState);
        }
        
        private void OnShareFolderOperationCompleted(object arg) {
            if ((this.ShareFolderCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ShareFolderCompleted(this, new ShareFolderCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("filevault.example/UnshareFile", RequestNamespace="filevault.example", ResponseNamespace="filevault.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResultCode UnshareFile(string userName, string password, string serverName, int fileShareID) {
            object[] results = this.Invoke("UnshareFile", new object[] {
                        userName,
                        password,
                        serverName,
                        fileShareID});
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginUnshareFile(string userName, string password, string serverName, int fileShareID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UnshareFile", new object[] {
                        userName,
                        password,
                        serverName,
                        fileShareID}, callback, asyncState);
        }
        
        /// <remarks/>
        public ResultCode EndUnshareFile(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public void UnshareFileAsync(string userName, string password, string serverName, int fileShareID) {
            this.UnshareFileAsync(userName, password, serverName, fileShareID, null);
        }
        
        /// <remarks/>
        public void UnshareFileAsync(string userName, string password, string serverName, int fileShareID, object userState) {
            if ((this.UnshareFileOperationCompleted == null)) {
                this.UnshareFileOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUnshareFileOperationCompleted);
            }
            this.InvokeAsync("UnshareFile", new object[] {
                        userName,
                        password,
                        serverName,
                        fileShareID}, this.UnshareFileOperationCompleted, userState);
        }
        
        private void OnUnshareFileOperationCompleted(object arg) {
            if ((this.UnshareFileCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UnshareFileCompleted(this, new UnshareFileCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("filevault.example/UnshareFolder", RequestNamespace="filevault.example", ResponseNamespace="filevault.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResultCode UnshareFolder(string userName, string password, string serverName, int folderShareID) {
            object[] results = this.Invoke("UnshareFolder", new object[] {
                        userName,
                        password,
                        serverName,
                        folderShareID});
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginUnshareFolder(string userName, string password, string serverName, int folderShareID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UnshareFolder", new object[] {
                        userName,
                        password,
                        serverName,
                        folderShareID}, callback, asyncState);
        }
        
        /// <remarks/>
        public ResultCode EndUnshareFolder(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public void UnshareFolderAsync(string userName, string password, string serverName, int folderShareID) {
            this.UnshareFolderAsync(userName, password, serverName, folderShareID, null);
        }
        
        /// <remarks/>
        public void UnshareFolderAsync(string userName, string password, string serverName, int folderShareID, object userState) {
            if ((this.UnshareFolderOperationCompleted == null)) {
                this.UnshareFolderOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUnshareFolderOperationCompleted);
            }
            this.InvokeAsync("UnshareFolder", new object[] {
                        userName,
                        password,
                        serverName,
                        folderShareID}, this.UnshareFolderOperationCompleted, userState);
        }
        
        private void OnUnshareFolderOperationCompleted(object arg) {
            if ((this.UnshareFolderCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UnshareFolderCompleted(this, new UnshareFolderCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1434")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="filevault.example")]
    public class NameValuePair {
        
        private string nameField;
        
        private string valueField;
        
        /// <remarks/>
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1434")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class AuthenticateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal AuthenticateCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public ResultCode Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((ResultCode)(this.results[0]));
            }
        }

        /// <remarks/>
        public UserAccountStatus accountStatus {
            get {
                this.RaiseExceptionIfNecessary();
                return ((UserAccountStatus)(this.results[1]));
            }
        }

        /// <remarks/>
        public string backupServerName {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[2]));
            }
        }
    }
}

#pragma warning restore 1591

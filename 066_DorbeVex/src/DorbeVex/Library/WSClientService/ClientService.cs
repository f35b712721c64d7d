#pragma warning disable 1591

namespace DorbeVex.Library.WSClientService {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using VALSAFEN.Contracts.Shared;
    using VALSAFEN.Contracts.Pelnotia.UserAccount;
    using VALSAFEN.Contracts.BackupServer.FMS.BackupDataService;
    using VALSAFEN.Contracts.BackupServer.FMS.RecoveryService;
    using VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4927")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ClientServiceSoap", Namespace="dorbevex.com")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SecureRequest))]
    public class ClientService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback AuthenticateOperationCompleted;
        
        private System.Threading.SendOrPostCallback CreateTrialAccountOperationCompleted;
        
        private System.Threading.SendOrPostCallback CreateCommercialAccountOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAccountInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAccountUsedSpaceOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAccountSystemsOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAccountFoldersOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAccountFilesAndFoldersOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetFileVersionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback SearchFilesExOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAccountSharesOperationCompleted;

        private System.Threading.SendOrPostCallback ShareFileOperationCompleted;
        
        private System.Threading.SendOrPostCallback ShareFolderOperationCompleted;
        
        private System.Threading.SendOrPostCallback UnshareFileOperationCompleted;
        
        private System.Threading.SendOrPostCallback UnshareFolderOperationCompleted;
        
        private System.Threading.SendOrPostCallback LockAccountForPhysicalMediaUpdateOperationCompleted;
        
        private System.Threading.SendOrPostCallback ChangeAccountPasswordOperationCompleted;

        private System.Threading.SendOrPostCallback GetAllPredefinedFiltersOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetPasswordHintsOperationCompleted;

        private System.Threading.SendOrPostCallback SendBackupSummaryReportOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetDefaultSettingsForUserNameOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetUserNotificationMessageOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        /// <remarks/>
        public ClientService() {
            this.Url = global::DorbeVex.Library.Properties.Settings.Default.CalnoNo_WSClientService_ClientService;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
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
        
        /// <remarks/>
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
        public event CreateTrialAccountCompletedEventHandler CreateTrialAccountCompleted;
        
        /// <remarks/>
        public event CreateCommercialAccountCompletedEventHandler CreateCommercialAccountCompleted;
        
        /// <remarks/>
        public event GetAccountInfoCompletedEventHandler GetAccountInfoCompleted;
        
        /// <remarks/>
        public event GetAccountUsedSpaceCompletedEventHandler GetAccountUsedSpaceCompleted;
        
        /// <remarks/>
        public event GetAccountSystemsCompletedEventHandler GetAccountSystemsCompleted;
        
        /// <remarks/>
        public event GetAccountFoldersCompletedEventHandler GetAccountFoldersCompleted;
        
        /// <remarks/>
        public event GetAccountFilesAndFoldersCompletedEventHandler GetAccountFilesAndFoldersCompleted;
        
        /// <remarks/>
        public event GetFileVersionsCompletedEventHandler GetFileVersionsCompleted;
        
        /// <remarks/>
        public event SearchFilesExCompletedEventHandler SearchFilesExCompleted;
        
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
        public event LockAccountForPhysicalMediaUpdateCompletedEventHandler LockAccountForPhysicalMediaUpdateCompleted;
        
        /// <remarks/>
        public event ChangeAccountPasswordCompletedEventHandler ChangeAccountPasswordCompleted;
        
        /// <remarks/>
        public event GetAllPredefinedFiltersCompletedEventHandler GetAllPredefinedFiltersCompleted;
        
        /// <remarks/>
        public event GetPasswordHintsCompletedEventHandler GetPasswordHintsCompleted;
        
        /// <remarks/>
        public event SendBackupSummaryReportCompletedEventHandler SendBackupSummaryReportCompleted;
        
        /// <remarks/>
        public event GetDefaultSettingsForUserNameCompletedEventHandler GetDefaultSettingsForUserNameCompleted;
        
        /// <remarks/>
        public event GetUserNotificationMessageCompletedEventHandler GetUserNotificationMessageCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("dorbevex.com/Authenticate", RequestNamespace="dorbevex.com", ResponseNamespace="dorbevex.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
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
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("dorbevex.com/CreateTrialAccount", RequestNamespace="dorbevex.com", ResponseNamespace="dorbevex.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MethodResult CreateTrialAccount(string firstName, string userName, string password, string email, string customerTypeCode, bool isUltraSafe, string secretQuestion, string answer) {
            object[] results = this.Invoke("CreateTrialAccount", new object[] {
                        firstName,
                        userName,
                        password,
                        email,
                        customerTypeCode,
                        isUltraSafe,
                        secretQuestion,
                        answer});
            return ((MethodResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginCreateTrialAccount(string firstName, string userName, string password, string email, string customerTypeCode, bool isUltraSafe, string secretQuestion, string answer, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CreateTrialAccount", new object[] {
                        firstName,
                        userName,
                        password,
                        email,
                        customerTypeCode,
                        isUltraSafe,
                        secretQuestion,
                        answer}, callback, asyncState);
        }
        
        /// <remarks/>
        public MethodResult EndCreateTrialAccount(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((MethodResult)(results[0]));
        }
        
        /// <remarks/>
        public void CreateTrialAccountAsync(string firstName, string userName, string password, string email, string customerTypeCode, bool isUltraSafe, string secretQuestion, string answer) {
            this.CreateTrialAccountAsync(firstName, userName, password, email, customerTypeCode, isUltraSafe, secretQuestion, answer, null);
        }
        
        /// <remarks/>
        public void CreateTrialAccountAsync(string firstName, string userName, string password, string email, string customerTypeCode, bool isUltraSafe, string secretQuestion, string answer, object userState) {
            if ((this.CreateTrialAccountOperationCompleted == null)) {
                this.CreateTrialAccountOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCreateTrialAccountOperationCompleted);
            }
            this.InvokeAsync("CreateTrialAccount", new object[] {
                        firstName,
                        userName,
                        password,
                        email,
                        customerTypeCode,
                        isUltraSafe,
                        secretQuestion,
                        answer}, this.CreateTrialAccountOperationCompleted, userState);
        }
        
        private void OnCreateTrialAccountOperationCompleted(object arg) {
            if ((this.CreateTrialAccountCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CreateTrialAccountCompleted(this, new CreateTrialAccountCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("dorbevex.com/CreateCommercialAccount", RequestNamespace="dorbevex.com", ResponseNamespace="dorbevex.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MethodResult CreateCommercialAccount(string firstName, string userName, string password, string email, string phone, string howFound, int referralUserID, string customerTypeCode, int paymentPlanID, string licenseKey, string localeCode, bool isUltraSafe, string secretQuestion, string answer, string creditCardNumber, CreditCardType creditCardType, string creditCardNameOnCard, string creditCardExpiration) {
            object[] results = this.Invoke("CreateCommercialAccount", new object[] {
                        firstName,
                        userName,
                        password,
                        email,
                        phone,
                        howFound,
                        referralUserID,
                        customerTypeCode,
                        paymentPlanID,
                        licenseKey,
                        localeCode,
                        isUltraSafe,
                        secretQuestion,
                        answer,
                        creditCardNumber,
                        creditCardType,
                        creditCardNameOnCard,
                        creditCardExpiration});
            return ((MethodResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginCreateCommercialAccount(string firstName, string userName, string password, string email, string phone, string howFound, int referralUserID, string customerTypeCode, int paymentPlanID, string licenseKey, string localeCode, bool isUltraSafe, string secretQuestion, string answer, string creditCardNumber, CreditCardType creditCardType, string creditCardNameOnCard, string creditCardExpiration, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CreateCommercialAccount", new object[] {
                        firstName,
                        userName,
                        password,
                        email,
                        phone,
                        howFound,
                        referralUserID,
                        customerTypeCode,
                        paymentPlanID,
                        licenseKey,
                        localeCode,
                        isUltraSafe,
                        secretQuestion,
                        answer,
                        creditCardNumber,
                        creditCardType,
                        creditCardNameOnCard,
                        creditCardExpiration}, callback, asyncState);
        }
        
        /// <remarks/>
        public MethodResult EndCreateCommercialAccount(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((MethodResult)(results[0]));
        }
        
        /// <remarks/>
        public void CreateCommercialAccountAsync(string firstName, string userName, string password, string email, string phone, string howFound, int referralUserID, string customerTypeCode, int paymentPlanID, string licenseKey, string localeCode, bool isUltraSafe, string secretQuestion, string answer, string creditCardNumber, CreditCardType creditCardType, string creditCardNameOnCard, string creditCardExpiration) {
            this.CreateCommercialAccountAsync(firstName, userName, password, email, phone, howFound, referralUserID, customerTypeCode, paymentPlanID, licenseKey, localeCode, isUltraSafe, secretQuestion, answer, creditCardNumber, creditCardType, creditCardNameOnCard, creditCardExpiration, null);
        }
        
        /// <remarks/>
        public void CreateCommercialAccountAsync(string firstName, string userName, string password, string email, string phone, string howFound, int referralUserID, string customerTypeCode, int paymentPlanID, string licenseKey, string localeCode, bool isUltraSafe, string secretQuestion, string answer, string creditCardNumber, CreditCardType creditCardType, string creditCardNameOnCard, string creditCardExpiration, object userState) {
            if ((this.CreateCommercialAccountOperationCompleted == null)) {
                this.CreateCommercialAccountOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCreateCommercialAccountOperationCompleted);
            }
            this.InvokeAsync("CreateCommercialAccount", new object[] {
                        firstName,
                        userName,
                        password,
                        email,
                        phone,
                        howFound,
                        referralUserID,
                        customerTypeCode,
                        paymentPlanID,
                        licenseKey,
                        localeCode,
                        isUltraSafe,
                        secretQuestion,
                        answer,
                        creditCardNumber,
                        creditCardType,
                        creditCardNameOnCard,
                        creditCardExpiration}, this.CreateCommercialAccountOperationCompleted, userState);
        }
        
        private void OnCreateCommercialAccountOperationCompleted(object arg) {
            if ((this.CreateCommercialAccountCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CreateCommercialAccountCompleted(this, new CreateCommercialAccountCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("dorbevex.com/GetAccountInfo", RequestNamespace="dorbevex.com", ResponseNamespace="dorbevex.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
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
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("dorbevex.com/GetAccountUsedSpace", RequestNamespace="dorbevex.com", ResponseNamespace="dorbevex.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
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
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("dorbevex.com/GetAccountSystems", RequestNamespace="dorbevex.com", ResponseNamespace="dorbevex.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MethodResult GetAccountSystems(string userName, string password, string serverName, out SystemInfo[] systems) {
            object[] results = this.Invoke("GetAccountSystems", new object[] {
                        userName,
                        password,
                        serverName});
            systems = ((SystemInfo[])(results[1]));
            return ((MethodResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetAccountSystems(string userName, string password, string serverName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetAccountSystems", new object[] {
                        userName,
                        password,
                        serverName}, callback, asyncState);
        }
        
        /// <remarks/>
        public MethodResult EndGetAccountSystems(System.IAsyncResult asyncResult, out SystemInfo[] systems) {
            object[] results = this.EndInvoke(asyncResult);
            systems = ((SystemInfo[])(results[1]));
            return ((MethodResult)(results[0]));
        }
        
        /// <remarks/>
        public void GetAccountSystemsAsync(string userName, string password, string serverName) {
            this.GetAccountSystemsAsync(userName, password, serverName, null);
        }
        
        /// <remarks/>
        public void GetAccountSystemsAsync(string userName, string password, string serverName, object userState) {
            if ((this.GetAccountSystemsOperationCompleted == null)) {
                this.GetAccountSystemsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAccountSystemsOperationCompleted);
            }
            this.InvokeAsync("GetAccountSystems", new object[] {
                        userName,
                        password,
                        serverName}, this.GetAccountSystemsOperationCompleted, userState);
        }
        
        private void OnGetAccountSystemsOperationCompleted(object arg) {
            if ((this.GetAccountSystemsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAccountSystemsCompleted(this, new GetAccountSystemsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("dorbevex.com/GetAccountFolders", RequestNamespace="dorbevex.com", ResponseNamespace="dorbevex.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MethodResult GetAccountFolders(string userName, string password, string serverName, string systemName, string path, out FolderInfo[] folders) {
            object[] results = this.Invoke("GetAccountFolders", new object[] {
                        userName,
                        password,
                        serverName,
                        systemName,
                        path});
            folders = ((FolderInfo[])(results[1]));
            return ((MethodResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetAccountFolders(string userName, string password, string serverName, string systemName, string path, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetAccountFolders", new object[] {
                        userName,
                        password,
                        serverName,
                        systemName,
                        path}, callback, asyncState);
        }
        
        /// <remarks/>
        public MethodResult EndGetAccountFolders(System.IAsyncResult asyncResult, out FolderInfo[] folders) {
            object[] results = this.EndInvoke(asyncResult);
            folders = ((FolderInfo[])(results[1]));
            return ((MethodResult)(results[0]));
        }
        
        /// <remarks/>
        public void GetAccountFoldersAsync(string userName, string password, string serverName, string systemName, string path) {
            this.GetAccountFoldersAsync(userName, password, serverName, systemName, path, null);
        }
        
        /// <remarks/>
        public void GetAccountFoldersAsync(string userName, string password, string serverName, string systemName, string path, object userState) {
            if ((this.GetAccountFoldersOperationCompleted == null)) {
                this.GetAccountFoldersOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAccountFoldersOperationCompleted);
            }
            this.InvokeAsync("GetAccountFolders", new object[] {
                        userName,
                        password,
                        serverName,
                        systemName,
                        path}, this.GetAccountFoldersOperationCompleted, userState);
        }
        
        private void OnGetAccountFoldersOperationCompleted(object arg) {
            if ((this.GetAccountFoldersCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAccountFoldersCompleted(this, new GetAccountFoldersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("dorbevex.com/GetAccountFilesAndFolders", RequestNamespace="dorbevex.com", ResponseNamespace="dorbevex.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MethodResult GetAccountFilesAndFolders(string userName, string password, string serverName, string systemName, string path, SortField sortField, SortDirection sortDirection, int startIndex, int pageSize, out int totalCount, out FileInfo[] items) {
            object[] results = this.Invoke("GetAccountFilesAndFolders", new object[] {
                        userName,
                        password,
                        serverName,
                        systemName,
                        path,
                        sortField,
                        sortDirection,
                        startIndex,
                        pageSize});
            totalCount = ((int)(results[1]));
            items = ((FileInfo[])(results[2]));
            return ((MethodResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetAccountFilesAndFolders(string userName, string password, string serverName, string systemName, string path, SortField sortField, SortDirection sortDirection, int startIndex, int pageSize, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetAccountFilesAndFolders", new object[] {
                        userName,
                        password,
                        serverName,
                        systemName,
                        path,
                        sortField,
                        sortDirection,
                        startIndex,
                        pageSize}, callback, asyncState);
        }
        
        /// <remarks/>
        public MethodResult EndGetAccountFilesAndFolders(System.IAsyncResult asyncResult, out int totalCount, out FileInfo[] items) {
            object[] results = this.EndInvoke(asyncResult);
            totalCount = ((int)(results[1]));
            items = ((FileInfo[])(results[2]));
            return ((MethodResult)(results[0]));
        }
        
        /// <remarks/>
        public void GetAccountFilesAndFoldersAsync(string userName, string password, string serverName, string systemName, string path, SortField sortField, SortDirection sortDirection, int startIndex, int pageSize) {
            this.GetAccountFilesAndFoldersAsync(userName, password, serverName, systemName, path, sortField, sortDirection, startIndex, pageSize, null);
        }
        
        /// <remarks/>
        public void GetAccountFilesAndFoldersAsync(string userName, string password, string serverName, string systemName, string path, SortField sortField, SortDirection sortDirection, int startIndex, int pageSize, object userState) {
            if ((this.GetAccountFilesAndFoldersOperationCompleted == null)) {
                this.GetAccountFilesAndFoldersOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAccountFilesAndFoldersOperationCompleted);
            }
            this.InvokeAsync("GetAccountFilesAndFolders", new object[] {
                        userName,
                        password,
                        serverName,
                        systemName,
                        path,
                        sortField,
                        sortDirection,
                        startIndex,
                        pageSize}, this.GetAccountFilesAndFoldersOperationCompleted, userState);
        }
        
        private void OnGetAccountFilesAndFoldersOperationCompleted(object arg) {
            if ((this.GetAccountFilesAndFoldersCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAccountFilesAndFoldersCompleted(this, new GetAccountFilesAndFoldersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("dorbevex.com/GetFileVersions", RequestNamespace="dorbevex.com", ResponseNamespace="dorbevex.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MethodResult GetFileVersions(string userName, string password, string serverName, int fileID, out FileVersion[] fileVersions) {
            object[] results = this.Invoke("GetFileVersions", new object[] {
                        userName,
                        password,
                        serverName,
                        fileID});
            fileVersions = ((FileVersion[])(results[1]));
            return ((MethodResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetFileVersions(string userName, string password, string serverName, int fileID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetFileVersions", new object[] {
                        userName,
                        password,
                        serverName,
                        fileID}, callback, asyncState);
        }
        
        /// <remarks/>
        public MethodResult EndGetFileVersions(System.IAsyncResult asyncResult, out FileVersion[] fileVersions) {
            object[] results = this.EndInvoke(asyncResult);
            fileVersions = ((FileVersion[])(results[1]));
            return ((MethodResult)(results[0]));
        }
        
        /// <remarks/>
        public void GetFileVersionsAsync(string userName, string password, string serverName, int fileID) {
            this.GetFileVersionsAsync(userName, password, serverName, fileID, null);
        }
        
        /// <remarks/>
        public void GetFileVersionsAsync(string userName, string password, string serverName, int fileID, object userState) {
            if ((this.GetFileVersionsOperationCompleted == null)) {
                this.GetFileVersionsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetFileVersionsOperationCompleted);
            }
            this.InvokeAsync("GetFileVersions", new object[] {
                        userName,
                        password,
                        serverName,
                        fileID}, this.GetFileVersionsOperationCompleted, userState);
        }
        
        private void OnGetFileVersionsOperationCompleted(object arg) {
            if ((this.GetFileVersionsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetFileVersionsCompleted(this, new GetFileVersionsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("dorbevex.com/SearchFilesEx", RequestNamespace="dorbevex.com", ResponseNamespace="dorbevex.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MethodResult SearchFilesEx(string userName, string password, string serverName, string systemName, string path, bool searchInSubfolders, string fileName, string fileType, string fileExtensions, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<long> fileSizeInKbFrom, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<long> fileSizeInKbTo, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<System.DateTime> backupDateFrom, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<System.DateTime> backupDateTo, SortField sortField, SortDirection sortDirection, int startIndex, int pageSize, out int totalCount, out FileInfo[] items) {
            object[] results = this.Invoke("SearchFilesEx", new object[] {
                        userName,
                        password,
                        serverName,
                        systemName,
                        path,
                        searchInSubfolders,
                        fileName,
                        fileType,
                        fileExtensions,
                        fileSizeInKbFrom,
                        fileSizeInKbTo,
                        backupDateFrom,
                        backupDateTo,
                        sortField,
                        sortDirection,
                        startIndex,
                        pageSize});
            totalCount = ((int)(results[1]));
            items = ((FileInfo[])(results[2]));
            return ((MethodResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginSearchFilesEx(string userName, string password, string serverName, string systemName, string path, bool searchInSubfolders, string fileName, string fileType, string fileExtensions, System.Nullable<long> fileSizeInKbFrom, System.Nullable<long> fileSizeInKbTo, System.Nullable<System.DateTime> backupDateFrom, System.Nullable<System.DateTime> backupDateTo, SortField sortField, SortDirection sortDirection, int startIndex, int pageSize, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SearchFilesEx", new object[] {
                        userName,
                        password,
                        serverName,
                        systemName,
                        path,
                        searchInSubfolders,
                        fileName,
                        fileType,
                        fileExtensions,
                        fileSizeInKbFrom,
                        fileSizeInKbTo,
                        backupDateFrom,
                        backupDateTo,
                        sortField,
                        sortDirection,
                        startIndex,
                        pageSize}, callback, asyncState);
        }
        
        /// <remarks/>
        public MethodResult EndSearchFilesEx(System.IAsyncResult asyncResult, out int totalCount, out FileInfo[] items) {
            object[] results = this.EndInvoke(asyncResult);
            totalCount = ((int)(results[1]));
            items = ((FileInfo[])(results[2]));
            return ((MethodResult)(results[0]));
        }
        
        /// <remarks/>
        public void SearchFilesExAsync(string userName, string password, string serverName, string systemName, string path, bool searchInSubfolders, string fileName, string fileType, string fileExtensions, System.Nullable<long> fileSizeInKbFrom, System.Nullable<long> fileSizeInKbTo, System.Nullable<System.DateTime> backupDateFrom, System.Nullable<System.DateTime> backupDateTo, SortField sortField, SortDirection sortDirection, int startIndex, int pageSize) {
            this.SearchFilesExAsync(userName, password, serverName, systemName, path, searchInSubfolders, fileName, fileType, fileExtensions, fileSizeInKbFrom, fileSizeInKbTo, backupDateFrom, backupDateTo, sortField, sortDirection, startIndex, pageSize, null);
        }
        
        /// <remarks/>
        public void SearchFilesExAsync(string userName, string password, string serverName, string systemName, string path, bool searchInSubfolders, string fileName, string fileType, string fileExtensions, System.Nullable<long> fileSizeInKbFrom, System.Nullable<long> fileSizeInKbTo, System.Nullable<System.DateTime> backupDateFrom, System.Nullable<System.DateTime> backupDateTo, SortField sortField, SortDirection sortDirection, int startIndex, int pageSize, object userState) {
            if ((this.SearchFilesExOperationCompleted == null)) {
                this.SearchFilesExOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSearchFilesExOperationCompleted);
            }
            this.InvokeAsync("SearchFilesEx", new object[] {
                        userName,
                        password,
                        serverName,
                        systemName,
                        path,
                        searchInSubfolders,
                        fileName,
                        fileType,
                        fileExtensions,
                        fileSizeInKbFrom,
                        fileSizeInKbTo,
                        backupDateFrom,
                        backupDateTo,
                        sortField,
                        sortDirection,
                        startIndex,
                        pageSize}, this.SearchFilesExOperationCompleted, userState);
        }
        
        private void OnSearchFilesExOperationCompleted(object arg) {
            if ((this.SearchFilesExCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SearchFilesExCompleted(this, new SearchFilesExCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("dorbevex.com/GetAccountShares", RequestNamespace="dorbevex.com", ResponseNamespace="dorbevex.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MethodResult GetAccountShares(string userName, string password, string serverName, out ShareInfo[] shares) {
            object[] results = this.Invoke("GetAccountShares", new object[] {
                        userName,
                        password,
                        serverName});
            shares = ((ShareInfo[])(results[1]));
            return ((MethodResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetAccountShares(string userName, string password, string serverName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetAccountShares", new object[] {
                        userName,
                        password,
                        serverName}, callback, asyncState);
        }
        
        /// <remarks/>
        public MethodResult EndGetAccountShares(System.IAsyncResult asyncResult, out ShareInfo[] shares) {
            object[] results = this.EndInvoke(asyncResult);
            shares = ((ShareInfo[])(results[1]));
            return ((MethodResult)(results[0]));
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
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("dorbevex.com/ShareFile", RequestNamespace="dorbevex.com", ResponseNamespace="dorbevex.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MethodResult ShareFile(string userName, string password, string serverName, CreateShareParams createShareParams, int fileID, int fileVersionID, out int shareID, out string shareFileURL) {
            object[] results = this.Invoke("ShareFile", new object[] {
                        userName,
                        password,
                        serverName,
                        createShareParams,
                        fileID,
                        fileVersionID});
            shareID = ((int)(results[1]));
            shareFileURL = ((string)(results[2]));
            return ((MethodResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginShareFile(string userName, string password, string serverName, CreateShareParams createShareParams, int fileID, int fileVersionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ShareFile", new object[] {
                        userName,
                        password,
                        serverName,
                        createShareParams,
                        fileID,
                        fileVersionID}, callback, asyncState);
        }
        
        /// <remarks/>
        public MethodResult EndShareFile(System.IAsyncResult asyncResult, out int shareID, out string shareFileURL) {
            object[] results = this.EndInvoke(asyncResult);
            shareID = ((int)(results[1]));
            shareFileURL = ((string)(results[2]));
            return ((MethodResult)(results[0]));
        }
        
        /// <remarks/>
        public void ShareFileAsync(string userName, string password, string serverName, CreateShareParams createShareParams, int fileID, int fileVersionID) {
            this.ShareFileAsync(userName, password, serverName, createShareParams, fileID, fileVersionID, null);
        }
        
        /// <remarks/>
        public void ShareFileAsync(string userName, string password, string serverName, CreateShareParams createShareParams, int fileID, int fileVersionID, object userState) {
            if ((this.ShareFileOperationCompleted == null)) {
                this.ShareFileOperationCompleted = new System.Threading.SendOrPostCallback(this.OnShareFileOperationCompleted);
            }
            this.InvokeAsync("ShareFile", new object[] {
                        userName,
                        password,
                        serverName,
                        createShareParams,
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
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("dorbevex.com/ShareFolder", RequestNamespace="dorbevex.com", ResponseNamespace="dorbevex.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MethodResult ShareFolder(string userName, string password, string serverName, CreateShareParams createShareParams, string systemName, string folderPath, out int shareID, out string shareFolderURL) {
            object[] results = this.Invoke("ShareFolder", new object[] {
                        userName,
                        password,
                        serverName,
                        createShareParams,
                        systemName,
                        folderPath});
            shareID = ((int)(results[1]));
            shareFolderURL = ((string)(results[2]));
            return ((MethodResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginShareFolder(string userName, string password, string serverName, CreateShareParams createShareParams, string systemName, string folderPath, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ShareFolder", new object[] {
                        userName,
                        password,
                        serverName,
                        createShareParams,
                        systemName,
                        folderPath}, callback, asyncState);
        }
        
        /// <remarks/>
        public MethodResult EndShareFolder(System.IAsyncResult asyncResult, out int shareID, out string shareFolderURL) {
            object[] results = this.EndInvoke(asyncResult);
            shareID = ((int)(results[1]));
            shareFolderURL = ((string)(results[2]));
            return ((MethodResult)(results[0]));
        }
        
        /// <remarks/>
        public void ShareFolderAsync(string userName, string password, string serverName, CreateShareParams createShareParams, string systemName, string folderPath) {
            this.ShareFolderAsync(userName, password, serverName, createShareParams, systemName, folderPath, null);
        }
        
        /// <remarks/>
        public void ShareFolderAsync(string userName, string password, string serverName, CreateShareParams createShareParams, string systemName, string folderPath, object userState) {
            if ((this.ShareFolderOperationCompleted == null)) {
                this.ShareFolderOperationCompleted = new System.Threading.SendOrPostCallback(this.OnShareFolderOperationCompleted);
            }
            this.InvokeAsync("ShareFolder", new object[] {
                        userName,
                        password,
                        serverName,
                        createShareParams,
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
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("dorbevex.com/UnshareFile", RequestNamespace="dorbevex.com", ResponseNamespace="dorbevex.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MethodResult UnshareFile(string userName, string password, string serverName, int fileShareID) {
            object[] results = this.Invoke("UnshareFile", new object[] {
                        userName,
                        password,
                        serverName,
                        fileShareID});
            return ((MethodResult)(results[0]));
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
        public MethodResult EndUnshareFile(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((MethodResult)(results[0]));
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
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("dorbevex.com/UnshareFolder", RequestNamespace="dorbevex.com", ResponseNamespace="dorbevex.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MethodResult UnshareFolder(string userName, string password, string serverName, int folderShareID) {
            object[] results = this.Invoke("UnshareFolder", new object[] {
                        userName,
                        password,
                        serverName,
                        folderShareID});
            return ((MethodResult)(results[0]));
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
        public MethodResult EndUnshareFolder(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((MethodResult)(results[0]));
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
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("dorbevex.com/LockAccountForPhysicalMediaUpdate", RequestNamespace="dorbevex.com", ResponseNamespace="dorbevex.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResultCode LockAccountForPhysicalMediaUpdate(string userName) {
            object[] results = this.Invoke("LockAccountForPhysicalMediaUpdate", new object[] {
                        userName});
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginLockAccountForPhysicalMediaUpdate(string userName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("LockAccountForPhysicalMediaUpdate", new object[] {
                        userName}, callback, asyncState);
        }
        
        /// <remarks/>
        public ResultCode EndLockAccountForPhysicalMediaUpdate(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public void LockAccountForPhysicalMediaUpdateAsync(string userName) {
            this.LockAccountForPhysicalMediaUpdateAsync(userName, null);
        }
        
        /// <remarks/>
        public void LockAccountForPhysicalMediaUpdateAsync(string userName, object userState) {
            if ((this.LockAccountForPhysicalMediaUpdateOperationCompleted == null)) {
                this.LockAccountForPhysicalMediaUpdateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnLockAccountForPhysicalMediaUpdateOperationCompleted);
            }
            this.InvokeAsync("LockAccountForPhysicalMediaUpdate", new object[] {
                        userName}, this.LockAccountForPhysicalMediaUpdateOperationCompleted, userState);
        }
        
        private void OnLockAccountForPhysicalMediaUpdateOperationCompleted(object arg) {
            if ((this.LockAccountForPhysicalMediaUpdateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.LockAccountForPhysicalMediaUpdateCompleted(this, new LockAccountForPhysicalMediaUpdateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("dorbevex.com/ChangeAccountPassword", RequestNamespace="dorbevex.com", ResponseNamespace="dorbevex.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MethodResult ChangeAccountPassword(string userName, string password, string newPassword) {
            object[] results = this.Invoke("ChangeAccountPassword", new object[] {
                        userName,
                        password,
                        newPassword});
            return ((MethodResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginChangeAccountPassword(string userName, string password, string newPassword, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ChangeAccountPassword", new object[] {
                        userName,
                        password,
                        newPassword}, callback, asyncState);
        }
        
        /// <remarks/>
        public MethodResult EndChangeAccountPassword(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((MethodResult)(results[0]));
        }
        
        /// <remarks/>
        public void ChangeAccountPasswordAsync(string userName, string password, string newPassword) {
            this.ChangeAccountPasswordAsync(userName, password, newPassword, null);
        }
        
        /// <remarks/>
        public void ChangeAccountPasswordAsync(string userName, string password, string newPassword, object userState) {
            if ((this.ChangeAccountPasswordOperationCompleted == null)) {
                this.ChangeAccountPasswordOperationCompleted = new System.Threading.SendOrPostCallback(this.OnChangeAccountPasswordOperationCompleted);
            }
            this.InvokeAsync("ChangeAccountPassword", new object[] {
                        userName,
                        password,
                        newPassword}, this.ChangeAccountPasswordOperationCompleted, userState);
        }
        
        private void OnChangeAccountPasswordOperationCompleted(object arg) {
            if ((this.ChangeAccountPasswordCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ChangeAccountPasswordCompleted(this, new ChangeAccountPasswordCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("dorbevex.com/GetAllPredefinedFilters", RequestNamespace="dorbevex.com", ResponseNamespace="dorbevex.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MethodResult GetAllPredefinedFilters([System.Xml.Serialization.XmlArrayItemAttribute("ArrayOfNameValuePair")] [System.Xml.Serialization.XmlArrayItemAttribute(NestingLevel=1)] out NameValuePair[][] predefinedFilters) {
            object[] results = this.Invoke("GetAllPredefinedFilters", new object[0]);
            predefinedFilters = ((NameValuePair[][])(results[1]));
            return ((MethodResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetAllPredefinedFilters(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetAllPredefinedFilters", new object[0], callback, asyncState);
        }
        
        /// <remarks/>
        public MethodResult EndGetAllPredefinedFilters(System.IAsyncResult asyncResult, out NameValuePair[][] predefinedFilters) {
            object[] results = this.EndInvoke(asyncResult);
            predefinedFilters = ((NameValuePair[][])(results[1]));
            return ((MethodResult)(results[0]));
        }
        
        /// <remarks/>
        public void GetAllPredefinedFiltersAsync() {
            this.GetAllPredefinedFiltersAsync(null);
        }
        
        /// <remarks/>
        public void GetAllPredefinedFiltersAsync(object userState) {
            if ((this.GetAllPredefinedFiltersOperationCompleted == null)) {
                this.GetAllPredefinedFiltersOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAllPredefinedFiltersOperationCompleted);
            }
            this.InvokeAsync("GetAllPredefinedFilters", new object[0], this.GetAllPredefinedFiltersOperationCompleted, userState);
        }
        
        private void OnGetAllPredefinedFiltersOperationCompleted(object arg) {
            if ((this.GetAllPredefinedFiltersCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAllPredefinedFiltersCompleted(this, new GetAllPredefinedFiltersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("dorbevex.com/GetPasswordHints", RequestNamespace="dorbevex.com", ResponseNamespace="dorbevex.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MethodResult GetPasswordHints(out PasswordHint[] passwordHints) {
            object[] results = this.Invoke("GetPasswordHints", new object[0]);
            passwordHints = ((PasswordHint[])(results[1]));
            return ((MethodResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetPasswordHints(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetPasswordHints", new object[0], callback, asyncState);
        }
        
        /// <remarks/>
        public MethodResult EndGetPasswordHints(System.IAsyncResult asyncResult, out PasswordHint[] passwordHints) {
            object[] results = this.EndInvoke(asyncResult);
            passwordHints = ((PasswordHint[])(results[1]));
            return ((MethodResult)(results[0]));
        }
        
        /// <remarks/>
        public void GetPasswordHintsAsync() {
            this.GetPasswordHintsAsync(null);
        }
        
        /// <remarks/>
        public void GetPasswordHintsAsync(object userState) {
            if ((this.GetPasswordHintsOperationCompleted == null)) {
                this.GetPasswordHintsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPasswordHintsOperationCompleted);
            }
            this.InvokeAsync("GetPasswordHints", new object[0], this.GetPasswordHintsOperationCompleted, userState);
        }
        
        private void OnGetPasswordHintsOperationCompleted(object arg) {
            if ((this.GetPasswordHintsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetPasswordHintsCompleted(this, new GetPasswordHintsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("dorbevex.com/SendBackupSummaryReport", RequestNamespace = "dorbevex.com", ResponseNamespace = "dorbevex.com", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MethodResult SendBackupSummaryReport(string userName, string password, BackupSummary backupSummary)
        {
            object[] results = this.Invoke("SendBackupSummaryReport", new object[] {
                        userName,
                        password,
                        backupSummary});
            return ((MethodResult)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginSendBackupSummaryReport(string userName, string password, BackupSummary backupSummary, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SendBackupSummaryReport", new object[] {
                        userName,
                        password,
                        backupSummary}, callback, asyncState);
        }
        
        /// <remarks/>
        public MethodResult EndSendBackupSummaryReport(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((MethodResult)(results[0]));
        }
        
        /// <remarks/>
        public void SendBackupSummaryReportAsync(string userName, string password, BackupSummary backupSummary) {
            this.SendBackupSummaryReportAsync(userName, password, backupSummary, null);
        }
        
        /// <remarks/>
        public void SendBackupSummaryReportAsync(string userName, string password, BackupSummary backupSummary, object userState)
        {
            if ((this.SendBackupSummaryReportOperationCompleted == null))
            {
                this.SendBackupSummaryReportOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendBackupSummaryReportOperationCompleted);
            }
            this.InvokeAsync("SendBackupSummaryReport", new object[] {
                        userName,
                        password,
                        backupSummary}, this.SendBackupSummaryReportOperationCompleted, userState);
        }
        
        private void OnSendBackupSummaryReportOperationCompleted(object arg)
        {
            if ((this.SendBackupSummaryReportCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendBackupSummaryReportCompleted(this, new SendBackupSummaryReportCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("dorbevex.com/GetDefaultSettingsForUserName", RequestNamespace="dorbevex.com", ResponseNamespace="dorbevex.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MethodResult GetDefaultSettingsForUserName(string userName, string password, out DefaultSettings defaultSettings) {
            object[] results = this.Invoke("GetDefaultSettingsForUserName", new object[] {
                        userName,
                        password});
            defaultSettings = ((DefaultSettings)(results[1]));
            return ((MethodResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetDefaultSettingsForUserName(string userName, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetDefaultSettingsForUserName", new object[] {
                        userName,
                        password}, callback, asyncState);
        }
        
        /// <remarks/>
        public MethodResult EndGetDefaultSettingsForUserName(System.IAsyncResult asyncResult, out DefaultSettings defaultSettings) {
            object[] results = this.EndInvoke(asyncResult);
            defaultSettings = ((DefaultSettings)(results[1]));
            return ((MethodResult)(results[0]));
        }
        
        /// <remarks/>
        public void GetDefaultSettingsForUserNameAsync(string userName, string password) {
            this.GetDefaultSettingsForUserNameAsync(userName, password, null);
        }
        
        /// <remarks/>
        public void GetDefaultSettingsForUserNameAsync(string userName, string password, object userState) {
            if ((this.GetDefaultSettingsForUserNameOperationCompleted == null)) {
                this.GetDefaultSettingsForUserNameOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetDefaultSettingsForUserNameOperationCompleted);
            }
            this.InvokeAsync("GetDefaultSettingsForUserName", new object[] {
                        userName,
                        password}, this.GetDefaultSettingsForUserNameOperationCompleted, userState);
        }
        
        private void OnGetDefaultSettingsForUserNameOperationCompleted(object arg) {
            if ((this.GetDefaultSettingsForUserNameCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetDefaultSettingsForUserNameCompleted(this, new GetDefaultSettingsForUserNameCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("dorbevex.com/GetUserNotificationMessage", RequestNamespace="dorbevex.com", ResponseNamespace="dorbevex.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetUserNotificationMessageResult GetUserNotificationMessage(GetUserNotificationMessageRequest request) {
            object[] results = this.Invoke("GetUserNotificationMessage", new object[] {
                        request});
            return ((GetUserNotificationMessageResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetUserNotificationMessage(GetUserNotificationMessageRequest request, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetUserNotificationMessage", new object[] {
                        request}, callback, asyncState);
        }
        
        /// <remarks/>
        public GetUserNotificationMessageResult EndGetUserNotificationMessage(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GetUserNotificationMessageResult)(results[0]));
        }
        
        /// <remarks/>
        public void GetUserNotificationMessageAsync(GetUserNotificationMessageRequest request) {
            this.GetUserNotificationMessageAsync(request, null);
        }
        
        /// <remarks/>
        public void GetUserNotificationMessageAsync(GetUserNotificationMessageRequest request, object userState) {
            if ((this.GetUserNotificationMessageOperationCompleted == null)) {
                this.GetUserNotificationMessageOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetUserNotificationMessageOperationCompleted);
            }
            this.InvokeAsync("GetUserNotificationMessage", new object[] {
                        request}, this.GetUserNotificationMessageOperationCompleted, userState);
        }
        
        private void OnGetUserNotificationMessageOperationCompleted(object arg) {
            if ((this.GetUserNotificationMessageCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetUserNotificationMessageCompleted(this, new GetUserNotificationMessageCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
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

}

#pragma warning restore 1591

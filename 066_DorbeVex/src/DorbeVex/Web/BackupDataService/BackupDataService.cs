using System.Diagnostics;
using System.Web.Services;
using System.ComponentModel;
using System.Web.Services.Protocols;
using System;
using System.Xml.Serialization;
using VALSAFEN.Contracts.Shared;
using VALSAFEN.Contracts.BackupServer.FMS.BackupDataService;
using VALSAFEN.Contracts.BackupServer.FMS.RecoveryService;

namespace DorbeVex.Web.BackupDataService
{

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4016")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="BackupDataServiceSoap", Namespace="dorbevex.com")]
    public class BackupDataService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private AuthHeader authHeaderValueField;
        
        private System.Threading.SendOrPostCallback GetRecoveryDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAccountSystemsOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAccountFilesAndFoldersOperationCompleted;
        
        private System.Threading.SendOrPostCallback SearchFilesOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetFileVersionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetFileListItemOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAccountUsedSpaceOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAccountSharesOperationCompleted;
        
        private System.Threading.SendOrPostCallback ValidateShareIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetFolderDetailsOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;

        public BackupDataService()
        {
            this.Url = "http://vmtest.filestore.example/FMS/BackupDataService/BackupDataService.asmx";
            if ((this.IsLocalFileSystemWebService(this.Url) == true))
            {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else
            {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public AuthHeader AuthHeaderValue
        {
            get
            {
                return this.authHeaderValueField;
            }
            set
            {
                this.authHeaderValueField = value;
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
        public event GetRecoveryDataCompletedEventHandler GetRecoveryDataCompleted;
        
        /// <remarks/>
        public event GetAccountSystemsCompletedEventHandler GetAccountSystemsCompleted;
        
        /// <remarks/>
        public event GetAccountFilesAndFoldersCompletedEventHandler GetAccountFilesAndFoldersCompleted;
        
        /// <remarks/>
        public event SearchFilesCompletedEventHandler SearchFilesCompleted;
        
        /// <remarks/>
        public event GetFileVersionsCompletedEventHandler GetFileVersionsCompleted;
        
        /// <remarks/>
        public event GetFileListItemCompletedEventHandler GetFileListItemCompleted;
        
        /// <remarks/>
        public event GetAccountUsedSpaceCompletedEventHandler GetAccountUsedSpaceCompleted;
        
        /// <remarks/>
        public event GetAccountSharesCompletedEventHandler GetAccountSharesCompleted;
        
        /// <remarks/>
        public event ValidateShareIDCompletedEventHandler ValidateShareIDCompleted;
        
        /// <remarks/>
        public event GetFolderDetailsCompletedEventHandler GetFolderDetailsCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("dorbevex.com/GetRecoveryData", RequestNamespace="dorbevex.com", ResponseNamespace="dorbevex.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResultCode GetRecoveryData(int fileListID, int deltaID, string userName, ref int maxRowCount, out string[] recoveryData, out string errorMessage) {
            object[] results = this.Invoke("GetRecoveryData", new object[] {
                        fileListID,
                        deltaID,
                        userName,
                        maxRowCount});
            maxRowCount = ((int)(results[1]));
            recoveryData = ((string[])(results[2]));
            errorMessage = ((string)(results[3]));
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetRecoveryData(int fileListID, int deltaID, string userName, int maxRowCount, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetRecoveryData", new object[] {
                        fileListID,
                        deltaID,
                        userName,
                        maxRowCount}, callback, asyncState);
        }
        
        /// <remarks/>
        public ResultCode EndGetRecoveryData(System.IAsyncResult asyncResult, out int maxRowCount, out string[] recoveryData, out string errorMessage) {
            object[] results = this.EndInvoke(asyncResult);
            maxRowCount = ((int)(results[1]));
            recoveryData = ((string[])(results[2]));
            errorMessage = ((string)(results[3]));
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public void GetRecoveryDataAsync(int fileListID, int deltaID, string userName, int maxRowCount) {
            this.GetRecoveryDataAsync(fileListID, deltaID, userName, maxRowCount, null);
        }
        
        /// <remarks/>
        public void GetRecoveryDataAsync(int fileListID, int deltaID, string userName, int maxRowCount, object userState) {
            if ((this.GetRecoveryDataOperationCompleted == null)) {
                this.GetRecoveryDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetRecoveryDataOperationCompleted);
            }
            this.InvokeAsync("GetRecoveryData", new object[] {
                        fileListID,
                        deltaID,
                        userName,
                        maxRowCount}, this.GetRecoveryDataOperationCompleted, userState);
        }
        
        private void OnGetRecoveryDataOperationCompleted(object arg) {
            if ((this.GetRecoveryDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetRecoveryDataCompleted(this, new GetRecoveryDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("dorbevex.com/GetAccountSystems", RequestNamespace="dorbevex.com", ResponseNamespace="dorbevex.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResultCode GetAccountSystems(string userName, string password, out SystemInfo[] systems) {
            object[] results = this.Invoke("GetAccountSystems", new object[] {
                        userName,
                        password});
            systems = ((SystemInfo[])(results[1]));
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetAccountSystems(string userName, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetAccountSystems", new object[] {
                        userName,
                        password}, callback, asyncState);
        }
        
        /// <remarks/>
        public ResultCode EndGetAccountSystems(System.IAsyncResult asyncResult, out SystemInfo[] systems) {
            object[] results = this.EndInvoke(asyncResult);
            systems = ((SystemInfo[])(results[1]));
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public void GetAccountSystemsAsync(string userName, string password) {
            this.GetAccountSystemsAsync(userName, password, null);
        }
        
        /// <remarks/>
        public void GetAccountSystemsAsync(string userName, string password, object userState) {
            if ((this.GetAccountSystemsOperationCompleted == null)) {
                this.GetAccountSystemsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAccountSystemsOperationCompleted);
            }
            this.InvokeAsync("GetAccountSystems", new object[] {
                        userName,
                        password}, this.GetAccountSystemsOperationCompleted, userState);
        }
        
        private void OnGetAccountSystemsOperationCompleted(object arg) {
            if ((this.GetAccountSystemsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAccountSystemsCompleted(this, new GetAccountSystemsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("dorbevex.com/GetAccountFilesAndFolders", RequestNamespace="dorbevex.com", ResponseNamespace="dorbevex.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResultCode GetAccountFilesAndFolders(string userName, string password, string systemName, string path, SortField sortField, SortDirection sortDirection, int startIndex, int pageSize, out int totalCount, out FileInfo[] items) {
            object[] results = this.Invoke("GetAccountFilesAndFolders", new object[] {
                        userName,
                        password,
                        systemName,
                        path,
                        sortField,
                        sortDirection,
                        startIndex,
                        pageSize});
            totalCount = ((int)(results[1]));
            items = ((FileInfo[])(results[2]));
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetAccountFilesAndFolders(string userName, string password, string systemName, string path, SortField sortField, SortDirection sortDirection, int startIndex, int pageSize, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetAccountFilesAndFolders", new object[] {
                        userName,
                        password,
                        systemName,
                        path,
                        sortField,
                        sortDirection,
                        startIndex,
                        pageSize}, callback, asyncState);
        }
        
        /// <remarks/>
        public ResultCode EndGetAccountFilesAndFolders(System.IAsyncResult asyncResult, out int totalCount, out FileInfo[] items) {
            object[] results = this.EndInvoke(asyncResult);
            totalCount = ((int)(results[1]));
            items = ((FileInfo[])(results[2]));
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public void GetAccountFilesAndFoldersAsync(string userName, string password, string systemName, string path, SortField sortField, SortDirection sortDirection, int startIndex, int pageSize) {
            this.GetAccountFilesAndFoldersAsync(userName, password, systemName, path, sortField, sortDirection, startIndex, pageSize, null);
        }
        
        /// <remarks/>
        public void GetAccountFilesAndFoldersAsync(string userName, string password, string systemName, string path, SortField sortField, SortDirection sortDirection, int startIndex, int pageSize, object userState) {
            if ((this.GetAccountFilesAndFoldersOperationCompleted == null)) {
                this.GetAccountFilesAndFoldersOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAccountFilesAndFoldersOperationCompleted);
            }
            this.InvokeAsync("GetAccountFilesAndFolders", new object[] {
                        userName,
                        password,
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
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("dorbevex.com/SearchFiles", RequestNamespace="dorbevex.com", ResponseNamespace="dorbevex.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResultCode SearchFiles(string userName, string password, string systemName, string path, string searchExpression, bool searchInSubfolders, SortField sortField, SortDirection sortDirection, int startIndex, int pageSize, out int totalCount, out FileInfo[] items) {
            object[] results = this.Invoke("SearchFiles", new object[] {
                        userName,
                        password,
                        systemName,
                        path,
                        searchExpression,
                        searchInSubfolders,
                        sortField,
                        sortDirection,
                        startIndex,
                        pageSize});
            totalCount = ((int)(results[1]));
            items = ((FileInfo[])(results[2]));
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginSearchFiles(string userName, string password, string systemName, string path, string searchExpression, bool searchInSubfolders, SortField sortField, SortDirection sortDirection, int startIndex, int pageSize, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SearchFiles", new object[] {
                        userName,
                        password,
                        systemName,
                        path,
                        searchExpression,
                        searchInSubfolders,
                        sortField,
                        sortDirection,
                        startIndex,
                        pageSize}, callback, asyncState);
        }
        
        /// <remarks/>
        public ResultCode EndSearchFiles(System.IAsyncResult asyncResult, out int totalCount, out FileInfo[] items) {
            object[] results = this.EndInvoke(asyncResult);
            totalCount = ((int)(results[1]));
            items = ((FileInfo[])(results[2]));
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public void SearchFilesAsync(string userName, string password, string systemName, string path, string searchExpression, bool searchInSubfolders, SortField sortField, SortDirection sortDirection, int startIndex, int pageSize) {
            this.SearchFilesAsync(userName, password, systemName, path, searchExpression, searchInSubfolders, sortField, sortDirection, startIndex, pageSize, null);
        }
        
        /// <remarks/>
        public void SearchFilesAsync(string userName, string password, string systemName, string path, string searchExpression, bool searchInSubfolders, SortField sortField, SortDirection sortDirection, int startIndex, int pageSize, object userState) {
            if ((this.SearchFilesOperationCompleted == null)) {
                this.SearchFilesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSearchFilesOperationCompleted);
            }
            this.InvokeAsync("SearchFiles", new object[] {
                        userName,
                        password,
                        systemName,
                        path,
                        searchExpression,
                        searchInSubfolders,
                        sortField,
                        sortDirection,
                        startIndex,
                        pageSize}, this.SearchFilesOperationCompleted, userState);
        }
        
        private void OnSearchFilesOperationCompleted(object arg) {
            if ((this.SearchFilesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SearchFilesCompleted(this, new SearchFilesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("dorbevex.com/GetFileVersions", RequestNamespace="dorbevex.com", ResponseNamespace="dorbevex.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        public ResultCode GetFileVersions(string userName, string password, int fileID, out FileVersion[] fileVersions) {
            object[] results = this.Invoke("GetFileVersions", new object[] {
                        userName,
                        password,
                        fileID});
            fileVersions = ((FileVersion[])(results[1]));
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetFileVersions(string userName, string password, int fileID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetFileVersions", new object[] {
                        userName,
                        password,
                        fileID}, callback, asyncState);
        }
        
        /// <remarks/>
        public ResultCode EndGetFileVersions(System.IAsyncResult asyncResult, out FileVersion[] fileVersions) {
            object[] results = this.EndInvoke(asyncResult);
            fileVersions = ((FileVersion[])(results[1]));
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public void GetFileVersionsAsync(string userName, string password, int fileID) {
            this.GetFileVersionsAsync(userName, password, fileID, null);
        }
        
        /// <remarks/>
        public void GetFileVersionsAsync(string userName, string password, int fileID, object userState) {
            if ((this.GetFileVersionsOperationCompleted == null)) {
                this.GetFileVersionsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetFileVersionsOperationCompleted);
            }
            this.InvokeAsync("GetFileVersions", new object[] {
                        userName,
                        password,
                        fileID}, this.GetFileVersionsOperationCompleted, userState);
        }
        
        private void OnGetFileVersionsOperationCompleted(object arg) {
            if ((this.GetFileVersionsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetFileVersionsCompleted(this, new GetFileVersionsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("dorbevex.com/GetFileListItem", RequestNamespace="dorbevex.com", ResponseNamespace="dorbevex.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResultCode GetFileListItem(string userName, string password, int fileID, out FileList fileListItem) {
            object[] results = this.Invoke("GetFileListItem", new object[] {
                        userName,
                        password,
                        fileID});
            fileListItem = ((FileList)(results[1]));
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetFileListItem(string userName, string password, int fileID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetFileListItem", new object[] {
                        userName,
                        password,
                        fileID}, callback, asyncState);
        }
        
        /// <remarks/>
        public ResultCode EndGetFileListItem(System.IAsyncResult asyncResult, out FileList fileListItem) {
            object[] results = this.EndInvoke(asyncResult);
            fileListItem = ((FileList)(results[1]));
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public void GetFileListItemAsync(string userName, string password, int fileID) {
            this.GetFileListItemAsync(userName, password, fileID, null);
        }
        
        /// <remarks/>
        public void GetFileListItemAsync(string userName, string password, int fileID, object userState) {
            if ((this.GetFileListItemOperationCompleted == null)) {
                this.GetFileListItemOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetFileListItemOperationCompleted);
            }
            this.InvokeAsync("GetFileListItem", new object[] {
                        userName,
                        password,
                        fileID}, this.GetFileListItemOperationCompleted, userState);
        }
        
        private void OnGetFileListItemOperationCompleted(object arg) {
            if ((this.GetFileListItemCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetFileListItemCompleted(this, new GetFileListItemCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("dorbevex.com/GetAccountUsedSpace", RequestNamespace="dorbevex.com", ResponseNamespace="dorbevex.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        public ResultCode GetAccountUsedSpace(string userName, out long usedSpaceInKB) {
            object[] results = this.Invoke("GetAccountUsedSpace", new object[] {
                        userName});
            usedSpaceInKB = ((long)(results[1]));
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetAccountUsedSpace(string userName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetAccountUsedSpace", new object[] {
                        userName}, callback, asyncState);
        }
        
        /// <remarks/>
        public ResultCode EndGetAccountUsedSpace(System.IAsyncResult asyncResult, out long usedSpaceInKB) {
            object[] results = this.EndInvoke(asyncResult);
            usedSpaceInKB = ((long)(results[1]));
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public void GetAccountUsedSpaceAsync(string userName) {
            this.GetAccountUsedSpaceAsync(userName, null);
        }
        
        /// <remarks/>
        public void GetAccountUsedSpaceAsync(string userName, object userState) {
            if ((this.GetAccountUsedSpaceOperationCompleted == null)) {
                this.GetAccountUsedSpaceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAccountUsedSpaceOperationCompleted);
            }
            this.InvokeAsync("GetAccountUsedSpace", new object[] {
                        userName}, this.GetAccountUsedSpaceOperationCompleted, userState);
        }
        
        private void OnGetAccountUsedSpaceOperationCompleted(object arg) {
            if ((this.GetAccountUsedSpaceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAccountUsedSpaceCompleted(this, new GetAccountUsedSpaceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("dorbevex.com/GetAccountShares", RequestNamespace="dorbevex.com", ResponseNamespace="dorbevex.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResultCode GetAccountShares(string userName, string password, out ShareInfo[] shares) {
            object[] results = this.Invoke("GetAccountShares", new object[] {
                        userName,
                        password});
            shares = ((ShareInfo[])(results[1]));
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetAccountShares(string userName, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetAccountShares", new object[] {
                        userName,
                        password}, callback, asyncState);
        }
        
        /// <remarks/>
        public ResultCode EndGetAccountShares(System.IAsyncResult asyncResult, out ShareInfo[] shares) {
            object[] results = this.EndInvoke(asyncResult);
            shares = ((ShareInfo[])(results[1]));
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public void GetAccountSharesAsync(string userName, string password) {
            this.GetAccountSharesAsync(userName, password, null);
        }
        
        /// <remarks/>
        public void GetAccountSharesAsync(string userName, string password, object userState) {
            if ((this.GetAccountSharesOperationCompleted == null)) {
                this.GetAccountSharesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAccountSharesOperationCompleted);
            }
            this.InvokeAsync("GetAccountShares", new object[] {
                        userName,
                        password}, this.GetAccountSharesOperationCompleted, userState);
        }
        
        private void OnGetAccountSharesOperationCompleted(object arg) {
            if ((this.GetAccountSharesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAccountSharesCompleted(this, new GetAccountSharesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("dorbevex.com/ValidateShareID", RequestNamespace="dorbevex.com", ResponseNamespace="dorbevex.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        public ResultCode ValidateShareID(string userName, string password, ShareType shareType, int shareID) {
            object[] results = this.Invoke("ValidateShareID", new object[] {
                        userName,
                        password,
                        shareType,
                        shareID});
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginValidateShareID(string userName, string password, ShareType shareType, int shareID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ValidateShareID", new object[] {
                        userName,
                        password,
                        shareType,
                        shareID}, callback, asyncState);
        }
        
        /// <remarks/>
        public ResultCode EndValidateShareID(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public void ValidateShareIDAsync(string userName, string password, ShareType shareType, int shareID) {
            this.ValidateShareIDAsync(userName, password, shareType, shareID, null);
        }
        
        /// <remarks/>
        public void ValidateShareIDAsync(string userName, string password, ShareType shareType, int shareID, object userState) {
            if ((this.ValidateShareIDOperationCompleted == null)) {
                this.ValidateShareIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnValidateShareIDOperationCompleted);
            }
            this.InvokeAsync("ValidateShareID", new object[] {
                        userName,
                        password,
                        shareType,
                        shareID}, this.ValidateShareIDOperationCompleted, userState);
        }
        
        private void OnValidateShareIDOperationCompleted(object arg) {
            if ((this.ValidateShareIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ValidateShareIDCompleted(this, new ValidateShareIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("dorbevex.com/GetFolderDetails", RequestNamespace="dorbevex.com", ResponseNamespace="dorbevex.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResultCode GetFolderDetails(string userName, string password, string systemName, string folderPath, out long size, out long fileCount, out long folderCount) {
            object[] results = this.Invoke("GetFolderDetails", new object[] {
                        userName,
                        password,
                        systemName,
                        folderPath});
            size = ((long)(results[1]));
            fileCount = ((long)(results[2]));
            folderCount = ((long)(results[3]));
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetFolderDetails(string userName, string password, string systemName, string folderPath, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetFolderDetails", new object[] {
                        userName,
                        password,
                        systemName,
                        folderPath}, callback, asyncState);
        }
        
        /// <remarks/>
        public ResultCode EndGetFolderDetails(System.IAsyncResult asyncResult, out long size, out long fileCount, out long folderCount) {
            object[] results = this.EndInvoke(asyncResult);
            size = ((long)(results[1]));
            fileCount = ((long)(results[2]));
            folderCount = ((long)(results[3]));
            return ((ResultCode)(results[0]));
        }
        
        /// <remarks/>
        public void GetFolderDetailsAsync(string userName, string password, string systemName, string folderPath) {
            this.GetFolderDetailsAsync(userName, password, systemName, folderPath, null);
        }
        
        /// <remarks/>
        public void GetFolderDetailsAsync(string userName, string password, string systemName, string folderPath, object userState) {
            if ((this.GetFolderDetailsOperationCompleted == null)) {
                this.GetFolderDetailsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetFolderDetailsOperationCompleted);
            }
            this.InvokeAsync("GetFolderDetails", new object[] {
                        userName,
                        password,
                        systemName,
                        folderPath}, this.GetFolderDetailsOperationCompleted, userState);
        }
        
        private void OnGetFolderDetailsOperationCompleted(object arg) {
            if ((this.GetFolderDetailsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetFolderDetailsCompleted(this, new GetFolderDetailsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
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

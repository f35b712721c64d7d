namespace DorbeVex.Web.Utilities {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    using VALSAFEN.Contracts.BackupServer.RDSS;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4016")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="utilitiesSoap", Namespace="http://www.dorbevex.com/v2webservices/")]
    public class utilities : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback getSpaceConsumedAndNumberOfComputersOperationCompleted;
        
        private System.Threading.SendOrPostCallback getSpaceConsumed2OperationCompleted;
        
        private System.Threading.SendOrPostCallback GetHttpListBulkOperationCompleted;
        
        private System.Threading.SendOrPostCallback getMetaDataAboutFilesToRecoverOperationCompleted;
        
        private System.Threading.SendOrPostCallback Gethttplist1OperationCompleted;
        
        private System.Threading.SendOrPostCallback doesClientHaveConnectionToServerOperationCompleted;
        
        private System.Threading.SendOrPostCallback recoverFileGivenUserCredentialsAndFullyQualifiedPathOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteFilesInBulkOperationCompleted;
        
        private System.Threading.SendOrPostCallback getServerVersionOperationCompleted;
        
        private System.Threading.SendOrPostCallback sendEmail2OperationCompleted;
        
        private System.Threading.SendOrPostCallback sendEmailOperationCompleted;
        
        private System.Threading.SendOrPostCallback setSourceOfAccountFromCookieOperationCompleted;
        
        private System.Threading.SendOrPostCallback CreateTrialAccountOperationCompleted;
        
        private System.Threading.SendOrPostCallback logSystemNameOperationCompleted;
        
        private System.Threading.SendOrPostCallback logSystemName2OperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        public utilities() {
            this.Url = "https://ev5.dorbevex.com/RDSS1/protect/utilities.asmx";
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
        
        public event getSpaceConsumedAndNumberOfComputersCompletedEventHandler getSpaceConsumedAndNumberOfComputersCompleted;
        
        public event getSpaceConsumed2CompletedEventHandler getSpaceConsumed2Completed;
        
        public event GetHttpListBulkCompletedEventHandler GetHttpListBulkCompleted;
        
        public event getMetaDataAboutFilesToRecoverCompletedEventHandler getMetaDataAboutFilesToRecoverCompleted;
        
        public event Gethttplist1CompletedEventHandler Gethttplist1Completed;
        
        public event doesClientHaveConnectionToServerCompletedEventHandler doesClientHaveConnectionToServerCompleted;
        
        public event recoverFileGivenUserCredentialsAndFullyQualifiedPathCompletedEventHandler recoverFileGivenUserCredentialsAndFullyQualifiedPathCompleted;
        
        public event DeleteFilesInBulkCompletedEventHandler DeleteFilesInBulkCompleted;
        
        public event getServerVersionCompletedEventHandler getServerVersionCompleted;
        
        public event sendEmail2CompletedEventHandler sendEmail2Completed;
        
        public event sendEmailCompletedEventHandler sendEmailCompleted;
        
        public event setSourceOfAccountFromCookieCompletedEventHandler setSourceOfAccountFromCookieCompleted;
        
        public event CreateTrialAccountCompletedEventHandler CreateTrialAccountCompleted;
        
        public event logSystemNameCompletedEventHandler logSystemNameCompleted;
        
        public event logSystemName2CompletedEventHandler logSystemName2Completed;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorbevex.com/v2webservices/getSpaceConsumedAndNumberOfComputers", RequestNamespace="http://www.dorbevex.com/v2webservices/", ResponseNamespace="http://www.dorbevex.com/v2webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] getSpaceConsumedAndNumberOfComputers(string strArgUsername, string strArgSystemName) {
            object[] results = this.Invoke("getSpaceConsumedAndNumberOfComputers", new object[] {
                        strArgUsername,
                        strArgSystemName});
            return ((string[])(results[0]));
        }
        
        public System.IAsyncResult BegingetSpaceConsumedAndNumberOfComputers(string strArgUsername, string strArgSystemName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getSpaceConsumedAndNumberOfComputers", new object[] {
                        strArgUsername,
                        strArgSystemName}, callback, asyncState);
        }
        
        public string[] EndgetSpaceConsumedAndNumberOfComputers(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string[])(results[0]));
        }
        
        public void getSpaceConsumedAndNumberOfComputersAsync(string strArgUsername, string strArgSystemName) {
            this.getSpaceConsumedAndNumberOfComputersAsync(strArgUsername, strArgSystemName, null);
        }
        
        public void getSpaceConsumedAndNumberOfComputersAsync(string strArgUsername, string strArgSystemName, object userState) {
            if ((this.getSpaceConsumedAndNumberOfComputersOperationCompleted == null)) {
                this.getSpaceConsumedAndNumberOfComputersOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetSpaceConsumedAndNumberOfComputersOperationCompleted);
            }
            this.InvokeAsync("getSpaceConsumedAndNumberOfComputers", new object[] {
                        strArgUsername,
                        strArgSystemName}, this.getSpaceConsumedAndNumberOfComputersOperationCompleted, userState);
        }
        
        private void OngetSpaceConsumedAndNumberOfComputersOperationCompleted(object arg) {
            if ((this.getSpaceConsumedAndNumberOfComputersCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getSpaceConsumedAndNumberOfComputersCompleted(this, new getSpaceConsumedAndNumberOfComputersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorbevex.com/v2webservices/getSpaceConsumed2", RequestNamespace="http://www.dorbevex.com/v2webservices/", ResponseNamespace="http://www.dorbevex.com/v2webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool getSpaceConsumed2(string strArgUsername, out long lngOutSpaceUsed, out long lngOutAccountSize, out string strTraceOut) {
            object[] results = this.Invoke("getSpaceConsumed2", new object[] {
                        strArgUsername});
            lngOutSpaceUsed = ((long)(results[1]));
            lngOutAccountSize = ((long)(results[2]));
            strTraceOut = ((string)(results[3]));
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BegingetSpaceConsumed2(string strArgUsername, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getSpaceConsumed2", new object[] {
                        strArgUsername}, callback, asyncState);
        }
        
        public bool EndgetSpaceConsumed2(System.IAsyncResult asyncResult, out long lngOutSpaceUsed, out long lngOutAccountSize, out string strTraceOut) {
            object[] results = this.EndInvoke(asyncResult);
            lngOutSpaceUsed = ((long)(results[1]));
            lngOutAccountSize = ((long)(results[2]));
            strTraceOut = ((string)(results[3]));
            return ((bool)(results[0]));
        }
        
        public void getSpaceConsumed2Async(string strArgUsername) {
            this.getSpaceConsumed2Async(strArgUsername, null);
        }
        
        public void getSpaceConsumed2Async(string strArgUsername, object userState) {
            if ((this.getSpaceConsumed2OperationCompleted == null)) {
                this.getSpaceConsumed2OperationCompleted = new System.Threading.SendOrPostCallback(this.OngetSpaceConsumed2OperationCompleted);
            }
            this.InvokeAsync("getSpaceConsumed2", new object[] {
                        strArgUsername}, this.getSpaceConsumed2OperationCompleted, userState);
        }
        
        private void OngetSpaceConsumed2OperationCompleted(object arg) {
            if ((this.getSpaceConsumed2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getSpaceConsumed2Completed(this, new getSpaceConsumed2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorbevex.com/v2webservices/GetHttpListBulk", RequestNamespace="http://www.dorbevex.com/v2webservices/", ResponseNamespace="http://www.dorbevex.com/v2webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetHttpListBulk(string[] strarrInp, string timeofrecovery, string uname) {
            object[] results = this.Invoke("GetHttpListBulk", new object[] {
                        strarrInp,
                        timeofrecovery,
                        uname});
            return ((string[])(results[0]));
        }
        
        public System.IAsyncResult BeginGetHttpListBulk(string[] strarrInp, string timeofrecovery, string uname, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetHttpListBulk", new object[] {
                        strarrInp,
                        timeofrecovery,
                        uname}, callback, asyncState);
        }
        
        public string[] EndGetHttpListBulk(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string[])(results[0]));
        }
        
        public void GetHttpListBulkAsync(string[] strarrInp, string timeofrecovery, string uname) {
            this.GetHttpListBulkAsync(strarrInp, timeofrecovery, uname, null);
        }
        
        public void GetHttpListBulkAsync(string[] strarrInp, string timeofrecovery, string uname, object userState) {
            if ((this.GetHttpListBulkOperationCompleted == null)) {
                this.GetHttpListBulkOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetHttpListBulkOperationCompleted);
            }
            this.InvokeAsync("GetHttpListBulk", new object[] {
                        strarrInp,
                        timeofrecovery,
                        uname}, this.GetHttpListBulkOperationCompleted, userState);
        }
        
        private void OnGetHttpListBulkOperationCompleted(object arg) {
            if ((this.GetHttpListBulkCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetHttpListBulkCompleted(this, new GetHttpListBulkCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorbevex.com/v2webservices/getMetaDataAboutFilesToRecover", RequestNamespace="http://www.dorbevex.com/v2webservices/", ResponseNamespace="http://www.dorbevex.com/v2webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Recovery[] getMetaDataAboutFilesToRecover(string[] strarrInp, string timeofrecovery, string uname, ref string errorMessage) {
            object[] results = this.Invoke("getMetaDataAboutFilesToRecover", new object[] {
                        strarrInp,
                        timeofrecovery,
                        uname,
                        errorMessage});
            errorMessage = ((string)(results[1]));
            return ((Recovery[])(results[0]));
        }
        
        public System.IAsyncResult BegingetMetaDataAboutFilesToRecover(string[] strarrInp, string timeofrecovery, string uname, string errorMessage, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getMetaDataAboutFilesToRecover", new object[] {
                        strarrInp,
                        timeofrecovery,
                        uname,
                        errorMessage}, callback, asyncState);
        }
        
        public Recovery[] EndgetMetaDataAboutFilesToRecover(System.IAsyncResult asyncResult, out string errorMessage) {
            object[] results = this.EndInvoke(asyncResult);
            errorMessage = ((string)(results[1]));
            return ((Recovery[])(results[0]));
        }
        
        public void getMetaDataAboutFilesToRecoverAsync(string[] strarrInp, string timeofrecovery, string uname, string errorMessage) {
            this.getMetaDataAboutFilesToRecoverAsync(strarrInp, timeofrecovery, uname, errorMessage, null);
        }
        
        public void getMetaDataAboutFilesToRecoverAsync(string[] strarrInp, string timeofrecovery, string uname, string errorMessage, object userState) {
            if ((this.getMetaDataAboutFilesToRecoverOperationCompleted == null)) {
                this.getMetaDataAboutFilesToRecoverOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetMetaDataAboutFilesToRecoverOperationCompleted);
            }
            this.InvokeAsync("getMetaDataAboutFilesToRecover", new object[] {
                        strarrInp,
                        timeofrecovery,
                        uname,
                        errorMessage}, this.getMetaDataAboutFilesToRecoverOperationCompleted, userState);
        }
        
        private void OngetMetaDataAboutFilesToRecoverOperationCompleted(object arg) {
            if ((this.getMetaDataAboutFilesToRecoverCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getMetaDataAboutFilesToRecoverCompleted(this, new getMetaDataAboutFilesToRecoverCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorbevex.com/v2webservices/Gethttplist1", RequestNamespace="http://www.dorbevex.com/v2webservices/", ResponseNamespace="http://www.dorbevex.com/v2webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] Gethttplist1(string strarrInp1, string timeofrecovery, string uname) {
            object[] results = this.Invoke("Gethttplist1", new object[] {
                        strarrInp1,
                        timeofrecovery,
                        uname});
            return ((string[])(results[0]));
        }
        
        public System.IAsyncResult BeginGethttplist1(string strarrInp1, string timeofrecovery, string uname, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Gethttplist1", new object[] {
                        strarrInp1,
                        timeofrecovery,
                        uname}, callback, asyncState);
        }
        
        public string[] EndGethttplist1(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string[])(results[0]));
        }
        
        public void Gethttplist1Async(string strarrInp1, string timeofrecovery, string uname) {
            this.Gethttplist1Async(strarrInp1, timeofrecovery, uname, null);
        }
        
        public void Gethttplist1Async(string strarrInp1, string timeofrecovery, string uname, object userState) {
            if ((this.Gethttplist1OperationCompleted == null)) {
                this.Gethttplist1OperationCompleted = new System.Threading.SendOrPostCallback(this.OnGethttplist1OperationCompleted);
            }
            this.InvokeAsync("Gethttplist1", new object[] {
                        strarrInp1,
                        timeofrecovery,
                        uname}, this.Gethttplist1OperationCompleted, userState);
        }
        
        private void OnGethttplist1OperationCompleted(object arg) {
            if ((this.Gethttplist1Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.Gethttplist1Completed(this, new Gethttplist1CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorbevex.com/v2webservices/doesClientHaveConnectionToServer", RequestNamespace="http://www.dorbevex.com/v2webservices/", ResponseNamespace="http://www.dorbevex.com/v2webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int doesClientHaveConnectionToServer() {
            object[] results = this.Invoke("doesClientHaveConnectionToServer", new object[0]);
            return ((int)(results[0]));
        }
        
        public System.IAsyncResult BegindoesClientHaveConnectionToServer(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("doesClientHaveConnectionToServer", new object[0], callback, asyncState);
        }
        
        public int EnddoesClientHaveConnectionToServer(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        public void doesClientHaveConnectionToServerAsync() {
            this.doesClientHaveConnectionToServerAsync(null);
        }
        
        public void doesClientHaveConnectionToServerAsync(object userState) {
            if ((this.doesClientHaveConnectionToServerOperationCompleted == null)) {
                this.doesClientHaveConnectionToServerOperationCompleted = new System.Threading.SendOrPostCallback(this.OndoesClientHaveConnectionToServerOperationCompleted);
            }
            this.InvokeAsync("doesClientHaveConnectionToServer", new object[0], this.doesClientHaveConnectionToServerOperationCompleted, userState);
        }
        
        private void OndoesClientHaveConnectionToServerOperationCompleted(object arg) {
            if ((this.doesClientHaveConnectionToServerCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.doesClientHaveConnectionToServerCompleted(this, new doesClientHaveConnectionToServerCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorbevex.com/v2webservices/recoverFileGivenUserCredentialsAndFullyQualifiedPath" +
            "", RequestNamespace="http://www.dorbevex.com/v2webservices/", ResponseNamespace="http://www.dorbevex.com/v2webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] recoverFileGivenUserCredentialsAndFullyQualifiedPath(string strSystemname, string clientpath, string username) {
            object[] results = this.Invoke("recoverFileGivenUserCredentialsAndFullyQualifiedPath", new object[] {
                        strSystemname,
                        clientpath,
                        username});
            return ((string[])(results[0]));
        }
        
        public System.IAsyncResult BeginrecoverFileGivenUserCredentialsAndFullyQualifiedPath(string strSystemname, string clientpath, string username, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("recoverFileGivenUserCredentialsAndFullyQualifiedPath", new object[] {
                        strSystemname,
                        clientpath,
                        username}, callback, asyncState);
        }
        
        public string[] EndrecoverFileGivenUserCredentialsAndFullyQualifiedPath(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string[])(results[0]));
        }
        
        public void recoverFileGivenUserCredentialsAndFullyQualifiedPathAsync(string strSystemname, string clientpath, string username) {
            this.recoverFileGivenUserCredentialsAndFullyQualifiedPathAsync(strSystemname, clientpath, username, null);
        }
        
        public void recoverFileGivenUserCredentialsAndFullyQualifiedPathAsync(string strSystemname, string clientpath, string username, object userState) {
            if ((this.recoverFileGivenUserCredentialsAndFullyQualifiedPathOperationCompleted == null)) {
                this.recoverFileGivenUserCredentialsAndFullyQualifiedPathOperationCompleted = new System.Threading.SendOrPostCallback(this.OnrecoverFileGivenUserCredentialsAndFullyQualifiedPathOperationCompleted);
            }
            this.InvokeAsync("recoverFileGivenUserCredentialsAndFullyQualifiedPath", new object[] {
                        strSystemname,
                        clientpath,
                        username}, this.recoverFileGivenUserCredentialsAndFullyQualifiedPathOperationCompleted, userState);
        }
        
        private void OnrecoverFileGivenUserCredentialsAndFullyQualifiedPathOperationCompleted(object arg) {
            if ((this.recoverFileGivenUserCredentialsAndFullyQualifiedPathCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.recoverFileGivenUserCredentialsAndFullyQualifiedPathCompleted(this, new recoverFileGivenUserCredentialsAndFullyQualifiedPathCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorbevex.com/v2webservices/DeleteFilesInBulk", RequestNamespace="http://www.dorbevex.com/v2webservices/", ResponseNamespace="http://www.dorbevex.com/v2webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool DeleteFilesInBulk(string[] vbkpk, string uname) {
            object[] results = this.Invoke("DeleteFilesInBulk", new object[] {
                        vbkpk,
                        uname});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginDeleteFilesInBulk(string[] vbkpk, string uname, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeleteFilesInBulk", new object[] {
                        vbkpk,
                        uname}, callback, asyncState);
        }
        
        public bool EndDeleteFilesInBulk(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void DeleteFilesInBulkAsync(string[] vbkpk, string uname) {
            this.DeleteFilesInBulkAsync(vbkpk, uname, null);
        }
        
        public void DeleteFilesInBulkAsync(string[] vbkpk, string uname, object userState) {
            if ((this.DeleteFilesInBulkOperationCompleted == null)) {
                this.DeleteFilesInBulkOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteFilesInBulkOperationCompleted);
            }
            this.InvokeAsync("DeleteFilesInBulk", new object[] {
                        vbkpk,
                        uname}, this.DeleteFilesInBulkOperationCompleted, userState);
        }
        
        private void OnDeleteFilesInBulkOperationCompleted(object arg) {
            if ((this.DeleteFilesInBulkCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeleteFilesInBulkCompleted(this, new DeleteFilesInBulkCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorbevex.com/v2webservices/getServerVersion", RequestNamespace="http://www.dorbevex.com/v2webservices/", ResponseNamespace="http://www.dorbevex.com/v2webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public long getServerVersion() {
            object[] results = this.Invoke("getServerVersion", new object[0]);
            return ((long)(results[0]));
        }
        
        public System.IAsyncResult BegingetServerVersion(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getServerVersion", new object[0], callback, asyncState);
        }
        
        public long EndgetServerVersion(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((long)(results[0]));
        }
        
        public void getServerVersionAsync() {
            this.getServerVersionAsync(null);
        }
        
        public void getServerVersionAsync(object userState) {
            if ((this.getServerVersionOperationCompleted == null)) {
                this.getServerVersionOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetServerVersionOperationCompleted);
            }
            this.InvokeAsync("getServerVersion", new object[0], this.getServerVersionOperationCompleted, userState);
        }
        
        private void OngetServerVersionOperationCompleted(object arg) {
            if ((this.getServerVersionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getServerVersionCompleted(this, new getServerVersionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorbevex.com/v2webservices/sendEmail2", RequestNamespace="http://www.dorbevex.com/v2webservices/", ResponseNamespace="http://www.dorbevex.com/v2webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool sendEmail2(string strTOAddress, string strFromAddress, string strSubject, string strBody, bool blnIsHtmlFormat, out string argStrErrorMessage) {
            object[] results = this.Invoke("sendEmail2", new object[] {
                        strTOAddress,
                        strFromAddress,
                        strSubject,
                        strBody,
                        blnIsHtmlFormat});
            argStrErrorMessage = ((string)(results[1]));
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginsendEmail2(string strTOAddress, string strFromAddress, string strSubject, string strBody, bool blnIsHtmlFormat, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("sendEmail2", new object[] {
                        strTOAddress,
                        strFromAddress,
                        strSubject,
                        strBody,
                        blnIsHtmlFormat}, callback, asyncState);
        }
        
        public bool EndsendEmail2(System.IAsyncResult asyncResult, out string argStrErrorMessage) {
            object[] results = this.EndInvoke(asyncResult);
            argStrErrorMessage = ((string)(results[1]));
            return ((bool)(results[0]));
        }
        
        public void sendEmail2Async(string strTOAddress, string strFromAddress, string strSubject, string strBody, bool blnIsHtmlFormat) {
            this.sendEmail2Async(strTOAddress, strFromAddress, strSubject, strBody, blnIsHtmlFormat, null);
        }
        
        public void sendEmail2Async(string strTOAddress, string strFromAddress, string strSubject, string strBody, bool blnIsHtmlFormat, object userState) {
            if ((this.sendEmail2OperationCompleted == null)) {
                this.sendEmail2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnsendEmail2OperationCompleted);
            }
            this.InvokeAsync("sendEmail2", new object[] {
                        strTOAddress,
                        strFromAddress,
                        strSubject,
                        strBody,
                        blnIsHtmlFormat}, this.sendEmail2OperationCompleted, userState);
        }
        
        private void OnsendEmail2OperationCompleted(object arg) {
            if ((this.sendEmail2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.sendEmail2Completed(this, new sendEmail2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorbevex.com/v2webservices/sendEmail", RequestNamespace="http://www.dorbevex.com/v2webservices/", ResponseNamespace="http://www.dorbevex.com/v2webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool sendEmail(string strTOAddress, string strFromAddress, string strSubject, string strBody, bool blnIsHtmlFormat) {
            object[] results = this.Invoke("sendEmail", new object[] {
                        strTOAddress,
                        strFromAddress,
                        strSubject,
                        strBody,
                        blnIsHtmlFormat});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginsendEmail(string strTOAddress, string strFromAddress, string strSubject, string strBody, bool blnIsHtmlFormat, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("sendEmail", new object[] {
                        strTOAddress,
                        strFromAddress,
                        strSubject,
                        strBody,
                        blnIsHtmlFormat}, callback, asyncState);
        }
        
        public bool EndsendEmail(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void sendEmailAsync(string strTOAddress, string strFromAddress, string strSubject, string strBody, bool blnIsHtmlFormat) {
            this.sendEmailAsync(strTOAddress, strFromAddress, strSubject, strBody, blnIsHtmlFormat, null);
        }
        
        public void sendEmailAsync(string strTOAddress, string strFromAddress, string strSubject, string strBody, bool blnIsHtmlFormat, object userState) {
            if ((this.sendEmailOperationCompleted == null)) {
                this.sendEmailOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsendEmailOperationCompleted);
            }
            this.InvokeAsync("sendEmail", new object[] {
                        strTOAddress,
                        strFromAddress,
                        strSubject,
                        strBody,
                        blnIsHtmlFormat}, this.sendEmailOperationCompleted, userState);
        }
        
        private void OnsendEmailOperationCompleted(object arg) {
            if ((this.sendEmailCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.sendEmailCompleted(this, new sendEmailCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorbevex.com/v2webservices/setSourceOfAccountFromCookie", RequestNamespace="http://www.dorbevex.com/v2webservices/", ResponseNamespace="http://www.dorbevex.com/v2webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool setSourceOfAccountFromCookie(string argStrSource, string argStrUsername, out string argStrErrorMessage) {
            object[] results = this.Invoke("setSourceOfAccountFromCookie", new object[] {
                        argStrSource,
                        argStrUsername});
            argStrErrorMessage = ((string)(results[1]));
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginsetSourceOfAccountFromCookie(string argStrSource, string argStrUsername, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("setSourceOfAccountFromCookie", new object[] {
                        argStrSource,
                        argStrUsername}, callback, asyncState);
        }
        
        public bool EndsetSourceOfAccountFromCookie(System.IAsyncResult asyncResult, out string argStrErrorMessage) {
            object[] results = this.EndInvoke(asyncResult);
            argStrErrorMessage = ((string)(results[1]));
            return ((bool)(results[0]));
        }
        
        public void setSourceOfAccountFromCookieAsync(string argStrSource, string argStrUsername) {
            this.setSourceOfAccountFromCookieAsync(argStrSource, argStrUsername, null);
        }
        
        public void setSourceOfAccountFromCookieAsync(string argStrSource, string argStrUsername, object userState) {
            if ((this.setSourceOfAccountFromCookieOperationCompleted == null)) {
                this.setSourceOfAccountFromCookieOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsetSourceOfAccountFromCookieOperationCompleted);
            }
            this.InvokeAsync("setSourceOfAccountFromCookie", new object[] {
                        argStrSource,
                        argStrUsername}, this.setSourceOfAccountFromCookieOperationCompleted, userState);
        }
        
        private void OnsetSourceOfAccountFromCookieOperationCompleted(object arg) {
            if ((this.setSourceOfAccountFromCookieCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.setSourceOfAccountFromCookieCompleted(this, new setSourceOfAccountFromCookieCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorbevex.com/v2webservices/CreateTrialAccount", RequestNamespace="http://www.dorbevex.com/v2webservices/", ResponseNamespace="http://www.dorbevex.com/v2webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool CreateTrialAccount(string strFirstName, string strUserName, string strPassword, string strEmail, out string strInfiniscaleResponse, out string strTraceLog) {
            object[] results = this.Invoke("CreateTrialAccount", new object[] {
                        strFirstName,
                        strUserName,
                        strPassword,
                        strEmail});
            strInfiniscaleResponse = ((string)(results[1]));
            strTraceLog = ((string)(results[2]));
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginCreateTrialAccount(string strFirstName, string strUserName, string strPassword, string strEmail, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CreateTrialAccount", new object[] {
                        strFirstName,
                        strUserName,
                        strPassword,
                        strEmail}, callback, asyncState);
        }
        
        public bool EndCreateTrialAccount(System.IAsyncResult asyncResult, out string strInfiniscaleResponse, out string strTraceLog) {
            object[] results = this.EndInvoke(asyncResult);
            strInfiniscaleResponse = ((string)(results[1]));
            strTraceLog = ((string)(results[2]));
            return ((bool)(results[0]));
        }
        
        public void CreateTrialAccountAsync(string strFirstName, string strUserName, string strPassword, string strEmail) {
            this.CreateTrialAccountAsync(strFirstName, strUserName, strPassword, strEmail, null);
        }
        
        public void CreateTrialAccountAsync(string strFirstName, string strUserName, string strPassword, string strEmail, object userState) {
            if ((this.CreateTrialAccountOperationCompleted == null)) {
                this.CreateTrialAccountOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCreateTrialAccountOperationCompleted);
            }
            this.InvokeAsync("CreateTrialAccount", new object[] {
                        strFirstName,
                        strUserName,
                        strPassword,
                        strEmail}, this.CreateTrialAccountOperationCompleted, userState);
        }
        
        private void OnCreateTrialAccountOperationCompleted(object arg) {
            if ((this.CreateTrialAccountCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CreateTrialAccountCompleted(this, new CreateTrialAccountCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorbevex.com/v2webservices/logSystemName", RequestNamespace="http://www.dorbevex.com/v2webservices/", ResponseNamespace="http://www.dorbevex.com/v2webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool logSystemName(string argStrSystemName, out string strErrorMessage) {
            object[] results = this.Invoke("logSystemName", new object[] {
                        argStrSystemName});
            strErrorMessage = ((string)(results[1]));
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginlogSystemName(string argStrSystemName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("logSystemName", new object[] {
                        argStrSystemName}, callback, asyncState);
        }
        
        public bool EndlogSystemName(System.IAsyncResult asyncResult, out string strErrorMessage) {
            object[] results = this.EndInvoke(asyncResult);
            strErrorMessage = ((string)(results[1]));
            return ((bool)(results[0]));
        }
        
        public void logSystemNameAsync(string argStrSystemName) {
            this.logSystemNameAsync(argStrSystemName, null);
        }
        
        public void logSystemNameAsync(string argStrSystemName, object userState) {
            if ((this.logSystemNameOperationCompleted == null)) {
                this.logSystemNameOperationCompleted = new System.Threading.SendOrPostCallback(this.OnlogSystemNameOperationCompleted);
            }
            this.InvokeAsync("logSystemName", new object[] {
                        argStrSystemName}, this.logSystemNameOperationCompleted, userState);
        }
        
        private void OnlogSystemNameOperationCompleted(object arg) {
            if ((this.logSystemNameCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.logSystemNameCompleted(this, new logSystemNameCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorbevex.com/v2webservices/logSystemName2", RequestNamespace="http://www.dorbevex.com/v2webservices/", ResponseNamespace="http://www.dorbevex.com/v2webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool logSystemName2(string argStrSystemName, string argStrMarketingSource, out string strErrorMessage) {
            object[] results = this.Invoke("logSystemName2", new object[] {
                        argStrSystemName,
                        argStrMarketingSource});
            strErrorMessage = ((string)(results[1]));
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginlogSystemName2(string argStrSystemName, string argStrMarketingSource, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("logSystemName2", new object[] {
                        argStrSystemName,
                        argStrMarketingSource}, callback, asyncState);
        }
        
        public bool EndlogSystemName2(System.IAsyncResult asyncResult, out string strErrorMessage) {
            object[] results = this.EndInvoke(asyncResult);
            strErrorMessage = ((string)(results[1]));
            return ((bool)(results[0]));
        }
        
        public void logSystemName2Async(string argStrSystemName, string argStrMarketingSource) {
            this.logSystemName2Async(argStrSystemName, argStrMarketingSource, null);
        }
        
        public void logSystemName2Async(string argStrSystemName, string argStrMarketingSource, object userState) {
            if ((this.logSystemName2OperationCompleted == null)) {
                this.logSystemName2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnlogSystemName2OperationCompleted);
            }
            this.InvokeAsync("logSystemName2", new object[] {
                        argStrSystemName,
                        argStrMarketingSource}, this.logSystemName2OperationCompleted, userState);
        }
        
        private void OnlogSystemName2OperationCompleted(object arg) {
            if ((this.logSystemName2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.logSystemName2Completed(this, new logSystemName2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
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

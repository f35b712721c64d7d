/*
 * Wraps a remote SOAP user-account service in a client class that offers each operation as a
 * blocking call plus a Begin/End asynchronous pair. Each call packs its inputs into an object
 * array in parameter order and hands it to the base protocol's Invoke or BeginInvoke under the
 * method's own name. It then casts slots of the returned array back to the declared types: slot 0
 * is the return value and later slots are the out parameters in order. All calls on an instance
 * share one endpoint Url, which either constructor sets. All calls also share one AuthHeaderValue,
 * but it travels as a SOAP header only on the update query. The second class defines that header's
 * user name and password fields.
 */
namespace CalnoNo.WSUserServices {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using System.Data;
    
    
    /// <summary>
    /// DebuggerStepThrough makes the debugger step over these members rather than into them. The
    /// binding attribute names the SOAP binding and the XML namespace that every operation
    /// attribute below repeats for its request and response elements.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="UserServiceSoap", Namespace="http://www.vendor.example/UMS/UserService")]
    public class UserService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        /// <summary>
        /// Holds the header object sent with GetUpdatesToRun. That method's SoapHeader attribute
        /// finds this field by its name string, so renaming the field means editing that string
        /// too. The class never assigns it, so callers must fill it before making that call.
        /// </summary>
        public AuthHeader AuthHeaderValue;

        /// <summary>
        /// Fixes the endpoint to the built-in address. Every call on an instance built this way
        /// goes there unless the inherited Url property is changed afterward.
        /// </summary>
        public UserService() {
            this.Url = "https://secure.vendor.example/UMS/UserService/UserService.asmx";
        }
        
        /// <summary>
        /// Lets the caller point the client at another endpoint. The value goes into the inherited
        /// Url property, which every Invoke and BeginInvoke call below reads when it sends its
        /// request.
        /// </summary>
        public UserService(string Url) {
            this.Url = Url;
        }
        
        /// <summary>
        /// Wrapped literal document style turns each parameter into a child element of a request
        /// element named after the operation, in the given namespace. The first argument becomes
        /// the SOAPAction header value.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/UMS/UserService/IsTrialAccount", RequestNamespace="http://www.vendor.example/UMS/UserService", ResponseNamespace="http://www.vendor.example/UMS/UserService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string IsTrialAccount(string UserName, string Password)
        {
                object[] results;
            // Invoke looks up this method's metadata by the name string, so the string must equal
            // the C# method name exactly. The array must list values in parameter order. For
            // example, ("ann", "pw") sends UserName=ann and Password=pw.
            results = this.Invoke("IsTrialAccount", new object[2] {UserName, Password});
            // Slot 0 holds the deserialized return element. If the response carries a different
            // type there, the cast throws InvalidCastException.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Starts the same request without blocking. The callback runs when the call completes, and
        /// asyncState comes back to the caller through the returned IAsyncResult's AsyncState
        /// property.
        /// </summary>
        public System.IAsyncResult BeginIsTrialAccount(string UserName, string Password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("IsTrialAccount", new object[] {
                        UserName,
                        Password}, callback, asyncState);
        }
        
        /// <summary>
        /// EndInvoke waits for the matching Begin call to finish and rethrows any failure from the
        /// request. It must receive the IAsyncResult that BeginIsTrialAccount returned, or no
        /// result can be read.
        /// </summary>
        public string EndIsTrialAccount(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/UMS/UserService/GetUpgradeBackupPlansByUserName", RequestNamespace="http://www.vendor.example/UMS/UserService", ResponseNamespace="http://www.vendor.example/UMS/UserService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetUpgradeBackupPlansByUserName(string UserName, string Password)
        {
                object[] results;
            // Same two-value layout as IsTrialAccount, but the response element is read back as a
            // DataSet rather than a string.
            results = this.Invoke("GetUpgradeBackupPlansByUserName", new object[2] {UserName, Password});
            // The cast yields the deserialized DataSet. Its tables and rows are whatever the
            // service sent.
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <summary>
        /// Only the two inputs travel in the asynchronous request. The DataSet comes back through
        /// EndGetUpgradeBackupPlansByUserName.
        /// </summary>
        public System.IAsyncResult BeginGetUpgradeBackupPlansByUserName(string UserName, string Password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetUpgradeBackupPlansByUserName", new object[] {
                        UserName,
                        Password}, callback, asyncState);
        }
        
        public System.Data.DataSet EndGetUpgradeBackupPlansByUserName(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <summary>
        /// The wire names differ from the C# name here. The request element is
        /// CreateAccountWithCustomerTypeCode and the response element is
        /// CreateAccountWithCustomerTypeCodeResponse, while callers use
        /// CreateAccountWithCustomerType.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/UMS/UserService/CreateAccountWithCustomerTypeCode", RequestElementName="CreateAccountWithCustomerTypeCode", RequestNamespace="http://www.vendor.example/UMS/UserService", ResponseElementName="CreateAccountWithCustomerTypeCodeResponse", ResponseNamespace="http://www.vendor.example/UMS/UserService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("CreateAccountWithCustomerTypeCodeResult")]
        public ReturnCode CreateAccountWithCustomerType(string FirstName, string UserName, string Password, string EmailID, string CustomerTypeCode)
        {
                object[] results;
            // The string is the C# method name, not the wire name. Invoke uses it to find this
            // method, then takes the wire names from the attribute above. The five values must
            // stay in declared order: FirstName first, CustomerTypeCode last.
            results = this.Invoke("CreateAccountWithCustomerType", new object[5] {FirstName, UserName, Password, EmailID, CustomerTypeCode});
            return ((ReturnCode)(results[0]));
        }
        
        /// <summary>
        /// Begin takes the same five inputs as the blocking call and also uses the C# method name
        /// string, so the renamed wire elements apply here as well.
        /// </summary>
        public System.IAsyncResult BeginCreateAccountWithCustomerType(string FirstName, string UserName, string Password, string EmailID, string CustomerTypeCode, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CreateAccountWithCustomerType", new object[] {
                        FirstName,
                        UserName,
                        Password,
                        EmailID,
                        CustomerTypeCode}, callback, asyncState);
        }
        
        /// <summary>
        /// Returns the ReturnCode from slot 0 once the call has finished. Any SOAP or transport
        /// error surfaces here, not in the Begin call.
        /// </summary>
        public ReturnCode EndCreateAccountWithCustomerType(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ReturnCode)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/UMS/UserService/CreateAccount", RequestNamespace="http://www.vendor.example/UMS/UserService", ResponseNamespace="http://www.vendor.example/UMS/UserService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ReturnCode CreateAccount(string FirstName, string UserName, string Password, string EmailID)
        {
                object[] results;
            // Four values, with no customer type code. Compared with
            // CreateAccountWithCustomerType, the only difference in the request is the missing
            // fifth element and the operation name.
            results = this.Invoke("CreateAccount", new object[4] {FirstName, UserName, Password, EmailID});
            return ((ReturnCode)(results[0]));
        }
        
        public System.IAsyncResult BeginCreateAccount(string FirstName, string UserName, string Password, string EmailID, System.AsyncCallback callback, object asyncState) {
            // The asynchronous form sends the same four values in the same order.
            return this.BeginInvoke("CreateAccount", new object[] {
                        FirstName,
                        UserName,
                        Password,
                        EmailID}, callback, asyncState);
        }
        
        public ReturnCode EndCreateAccount(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ReturnCode)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/UMS/UserService/UpgradeAccountToSelectedPlan", RequestNamespace="http://www.vendor.example/UMS/UserService", ResponseNamespace="http://www.vendor.example/UMS/UserService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string UpgradeAccountToSelectedPlan(string UserName, string Password, int PaymentPlanID)
        {
                object[] results;

            // The int PaymentPlanID is boxed into the object array, and the serializer writes it
            // as an integer element after UserName and Password.
            results = this.Invoke("UpgradeAccountToSelectedPlan", new object[3] {UserName, Password,  PaymentPlanID});
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// The plan ID goes third in the array here too. Moving it would change which element
        /// carries which value.
        /// </summary>
        public System.IAsyncResult BeginUpgradeAccountToSelectedPlan(string UserName, string Password, int PaymentPlanID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UpgradeAccountToSelectedPlan", new object[] {
                        UserName,
                        Password,
                        PaymentPlanID}, callback, asyncState);
        }
        
        public string EndUpgradeAccountToSelectedPlan(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// This parameter is spelled Username while other operations use UserName. In wrapped style
        /// the element name follows the parameter name, and XML names are case-sensitive, so
        /// renaming it changes what the service receives.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/UMS/UserService/UpgradeAccountToNextPlanSize", RequestNamespace="http://www.vendor.example/UMS/UserService", ResponseNamespace="http://www.vendor.example/UMS/UserService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string UpgradeAccountToNextPlanSize(string Username, string Password)
        {
                object[] results;
            // Two values in parameter order. Slot 0 of the reply is read back as a string.
            results = this.Invoke("UpgradeAccountToNextPlanSize", new object[2] { Username, Password });
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// The asynchronous request carries the same Username spelling, since it uses this method's
        /// metadata.
        /// </summary>
        public System.IAsyncResult BeginUpgradeAccountToNextPlanSize(string Username, string Password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UpgradeAccountToNextPlanSize", new object[] {
                        Username,
                        Password}, callback, asyncState);
        }
        
        public string EndUpgradeAccountToNextPlanSize(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/UMS/UserService/EncryptString", RequestNamespace="http://www.vendor.example/UMS/UserService", ResponseNamespace="http://www.vendor.example/UMS/UserService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string EncryptString(string SourceString)
        {
                object[] results;
            // A single-value array carries the input string. The service does the transformation
            // and sends the result back in slot 0.
            results = this.Invoke("EncryptString", new object[1] { SourceString });
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// The asynchronous form still wraps the one input in an array, because BeginInvoke always
        /// takes an array of parameters.
        /// </summary>
        public System.IAsyncResult BeginEncryptString(string SourceString, System.AsyncCallback callback, object asyncState) {

            return this.BeginInvoke("EncryptString", new object[] { SourceString }, callback, asyncState);
        }
        
        /// <summary>
        /// Reads the transformed string from slot 0 after the request finishes.
        /// </summary>
        public string EndEncryptString(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/UMS/UserService/DecryptString", RequestNamespace="http://www.vendor.example/UMS/UserService", ResponseNamespace="http://www.vendor.example/UMS/UserService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DecryptString(string SourceString)
        {
                object[] results;
            // Mirrors EncryptString with a different operation name. Both take one string and
            // return one string from slot 0.
            results = this.Invoke("DecryptString", new object[1] { SourceString });
            return ((string)(results[0]));
        }

        public System.IAsyncResult BeginDecryptString(string SourceString, System.AsyncCallback callback, object asyncState) {

            return this.BeginInvoke("DecryptString", new object[] { SourceString }, callback, asyncState);
        }
        
        /// <summary>
        /// Reads the resulting string from slot 0 once the asynchronous call has completed.
        /// </summary>
        public string EndDecryptString(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/UMS/UserService/GetLatestClientVersion", RequestNamespace="http://www.vendor.example/UMS/UserService", ResponseNamespace="http://www.vendor.example/UMS/UserService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetLatestClientVersion()
        {
                object[] results;
                // The operation takes no inputs, but Invoke still needs an array, so an empty one
                // is passed.
                results = this.Invoke("GetLatestClientVersion", new object[0]);
            return ((string)(results[0]));
        }

        public System.IAsyncResult BeginGetLatestClientVersion(System.AsyncCallback callback, object asyncState) {
            // An empty array again, because the request carries no parameters, only the operation
            // element.
            return this.BeginInvoke("GetLatestClientVersion", new object[0], callback, asyncState);
        }

        public string EndGetLatestClientVersion(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }

        /// <summary>
        /// The header field name comes second here only because of how this document is laid out.
        /// The important rule is that this operation alone carries the AuthHeaderValue header.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/UMS/UserService/GetUpdatesToRun", RequestNamespace="http://www.vendor.example/UMS/UserService", ResponseNamespace="http://www.vendor.example/UMS/UserService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        public bool GetUpdatesToRun(string UserName, string Version, out string[] UrlToDownloadUpdate)
        {
                object[] results;

                // Only the two inputs go in the array. The out parameter is not part of the
                // request and is filled from the reply.
                results = this.Invoke("GetUpdatesToRun", new object[2] { UserName, Version });
            // Slot 1 holds the first out value, the array of download URLs, and slot 0 holds the
            // return flag. For example, a reply of (true, ["u1","u2"]) returns true and sets
            // UrlToDownloadUpdate to two entries.
            UrlToDownloadUpdate = ((string[])(results[1]));
            return ((bool)(results[0]));
        }

        /// <summary>
        /// The asynchronous request also sends the AuthHeaderValue header, because it uses this
        /// method's metadata. The out array is available only from EndGetUpdatesToRun.
        /// </summary>
        public System.IAsyncResult BeginGetUpdatesToRun(string UserName, string Version, System.AsyncCallback callback, object asyncState) {

            return this.BeginInvoke("GetUpdatesToRun", new object[] { UserName, Version }, callback, asyncState);
        }

        /// <summary>
        /// Uses the same slot layout as the blocking call: slot 1 goes to the out array, and slot 0
        /// is returned.
        /// </summary>
        public bool EndGetUpdatesToRun(System.IAsyncResult asyncResult, out string[] UrlToDownloadUpdate) {
            object[] results = this.EndInvoke(asyncResult);
            UrlToDownloadUpdate = ((string[])(results[1]));
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/UMS/UserService/GetUserAccountProcessStatusByUserName", RequestNamespace="http://www.vendor.example/UMS/UserService", ResponseNamespace="http://www.vendor.example/UMS/UserService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AccountProcessStatus GetUserAccountProcessStatusByUserName(string UserName)
        {
                object[] results;
            // One-value array. The reply in slot 0 is cast to AccountProcessStatus.
            results = this.Invoke("GetUserAccountProcessStatusByUserName", new object[1] { UserName });
            return ((AccountProcessStatus)(results[0]));
        }
        
        public System.IAsyncResult BeginGetUserAccountProcessStatusByUserName(string UserName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetUserAccountProcessStatusByUserName", new object[] {
                        UserName}, callback, asyncState);
        }
        
        public AccountProcessStatus EndGetUserAccountProcessStatusByUserName(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((AccountProcessStatus)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/UMS/UserService/SetUserAccountProcessStatus", RequestNamespace="http://www.vendor.example/UMS/UserService", ResponseNamespace="http://www.vendor.example/UMS/UserService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool SetUserAccountProcessStatus(string UserName, AccountProcessStatus1 AccountProcessStatus)
        {
                object[] results;
            // Inside this method, the name AccountProcessStatus refers to the parameter, so the
            // array holds the caller's value as the second element.
            results = this.Invoke("SetUserAccountProcessStatus", new object[2] {UserName, AccountProcessStatus});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// The same two inputs in the same order. The boolean outcome comes from
        /// EndSetUserAccountProcessStatus.
        /// </summary>
        public System.IAsyncResult BeginSetUserAccountProcessStatus(string UserName, AccountProcessStatus1 AccountProcessStatus, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SetUserAccountProcessStatus", new object[] {
                        UserName,
                        AccountProcessStatus}, callback, asyncState);
        }

        public bool EndSetUserAccountProcessStatus(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/UMS/UserService/IsThereUpdateForThisVersion", RequestNamespace="http://www.vendor.example/UMS/UserService", ResponseNamespace="http://www.vendor.example/UMS/UserService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool IsThereUpdateForThisVersion(string CurrentVersionNumber, out string UrlToDownload, out string LatestVersionNumber)
        {
                object[] results;
            // Only the current version is sent. Both out values come back in the reply.
            results = this.Invoke("IsThereUpdateForThisVersion", new object[1] { CurrentVersionNumber });
            // The reply layout is slot 0 for the return flag, slot 1 for UrlToDownload, and slot 2
            // for LatestVersionNumber. A reply (true, "x", "5") sets the URL to "x", the version
            // to "5", and returns true.
            UrlToDownload = ((string)(results[1]));
            LatestVersionNumber = ((string)(results[2]));
            return ((bool)(results[0]));
        }

        /// <summary>
        /// Begin sends only CurrentVersionNumber. The two out values are read in
        /// EndIsThereUpdateForThisVersion.
        /// </summary>
        public System.IAsyncResult BeginIsThereUpdateForThisVersion(string CurrentVersionNumber, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("IsThereUpdateForThisVersion", new object[] { CurrentVersionNumber}, callback, asyncState);
        }

        /// <summary>
        /// Must unpack slots 1 and 2 in the same order as the blocking call, because both come from
        /// one results array.
        /// </summary>
        public bool EndIsThereUpdateForThisVersion(System.IAsyncResult asyncResult, out string UrlToDownload, out string LatestVersionNumber)
        {
            object[] results = this.EndInvoke(asyncResult);
            UrlToDownload = ((string)(results[1]));
            LatestVersionNumber = ((string)(results[2]));
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/UMS/UserService/IsThereUpdateForThisVersion2", RequestNamespace="http://www.vendor.example/UMS/UserService", ResponseNamespace="http://www.vendor.example/UMS/UserService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool IsThereUpdateForThisVersion2(string CurrentVersionNumber, out bool bThereIsUpdate, out string UrlToDownload, out string strOutLatestVersionNumber, out string strTraceOutput)
        {
                object[] results;
            // One input, but the reply has five slots. Slot 0 is the return value, and slots 1 to
            // 4 fill the four out parameters in declared order.
            results = this.Invoke("IsThereUpdateForThisVersion2", new object[1] { CurrentVersionNumber });
            // bThereIsUpdate is separate from the returned bool in slot 0. The two flags come from
            // different response elements, so neither stands in for the other.
            bThereIsUpdate = ((bool)(results[1]));
            UrlToDownload = ((string)(results[2]));
            strOutLatestVersionNumber = ((string)(results[3]));
            // Slot 4 fills strTraceOutput, the last out parameter.
            strTraceOutput = ((string)(results[4]));
            return ((bool)(results[0]));
        }

        /// <summary>
        /// Begin sends only CurrentVersionNumber. All four out values come from
        /// EndIsThereUpdateForThisVersion2.
        /// </summary>
        public System.IAsyncResult BeginIsThereUpdateForThisVersion2(string CurrentVersionNumber, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("IsThereUpdateForThisVersion2", new object[] {
                        CurrentVersionNumber}, callback, asyncState);
        }

        /// <summary>
        /// Unpacks the same five-slot layout as the blocking call, so any change to the out
        /// parameter order must be made in both methods together.
        /// </summary>
        public bool EndIsThereUpdateForThisVersion2(System.IAsyncResult asyncResult, out bool bThereIsUpdate, out string UrlToDownload, out string strOutLatestVersionNumber, out string strTraceOutput)
        {
            object[] results = this.EndInvoke(asyncResult);
            bThereIsUpdate = ((bool)(results[1]));
            UrlToDownload = ((string)(results[2]));
            strOutLatestVersionNumber = ((string)(results[3]));
            strTraceOutput = ((string)(results[4]));
            return ((bool)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/UMS/UserService/IsAccountLockedForPhysicalMediaUpdate", RequestNamespace="http://www.vendor.example/UMS/UserService", ResponseNamespace="http://www.vendor.example/UMS/UserService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool IsAccountLockedForPhysicalMediaUpdate(string UserName)
        {
                object[] results;
            // A query that takes only the user name. The lock state comes back as the bool in slot
            // 0.
            results = this.Invoke("IsAccountLockedForPhysicalMediaUpdate", new object[1] { UserName });
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// The asynchronous form sends the single user name. The result is read in
        /// EndIsAccountLockedForPhysicalMediaUpdate.
        /// </summary>
        public System.IAsyncResult BeginIsAccountLockedForPhysicalMediaUpdate(string UserName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("IsAccountLockedForPhysicalMediaUpdate", new object[] {
                        UserName}, callback, asyncState);
        }
        
        public bool EndIsAccountLockedForPhysicalMediaUpdate(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/UMS/UserService/LockAccountForPhysicalMediaUpdate", RequestNamespace="http://www.vendor.example/UMS/UserService", ResponseNamespace="http://www.vendor.example/UMS/UserService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool LockAccountForPhysicalMediaUpdate(string UserName)
        {
                object[] results;
            // Same one-value request as the query above, but under a different operation name. The
            // bool in slot 0 is the service's reply.
            results = this.Invoke("LockAccountForPhysicalMediaUpdate", new object[1] { UserName });
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// The asynchronous lock request. Its outcome is available only after
        /// EndLockAccountForPhysicalMediaUpdate returns.
        /// </summary>
        public System.IAsyncResult BeginLockAccountForPhysicalMediaUpdate(string UserName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("LockAccountForPhysicalMediaUpdate", new object[] {
                        UserName}, callback, asyncState);
        }
        
        public bool EndLockAccountForPhysicalMediaUpdate(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/UMS/UserService/LockAccountForPhysicalMediaUpdateandSendOutHDD", RequestNamespace="http://www.vendor.example/UMS/UserService", ResponseNamespace="http://www.vendor.example/UMS/UserService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool LockAccountForPhysicalMediaUpdateandSendOutHDD(string UserName, int ServiceTypeID, string Name, string Street, string Town, string Zip, string State, int CountryID)
        {
                object[] results;
            // Eight values in parameter order, with the two ints boxed. ServiceTypeID sits at
            // index 1 and CountryID at index 7. Swapping any string positions would send, for
            // example, Town as Street without any error.
            results = this.Invoke("LockAccountForPhysicalMediaUpdateandSendOutHDD", new object[8] {UserName, ServiceTypeID, Name, Street, Town, Zip, State, CountryID});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Keeps the same eight-value order as the blocking call. Only the callback and state are
        /// added.
        /// </summary>
        public System.IAsyncResult BeginLockAccountForPhysicalMediaUpdateandSendOutHDD(string UserName, int ServiceTypeID, string Name, string Street, string Town, string Zip, string State, int CountryID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("LockAccountForPhysicalMediaUpdateandSendOutHDD", new object[] {
                        UserName,
                        ServiceTypeID,
                        Name,
                        Street,
                        Town,
                        Zip,
                        State,
                        CountryID}, callback, asyncState);
        }
        
        /// <summary>
        /// Returns slot 0 from the finished call, or throws the failure EndInvoke reports.
        /// </summary>
        public bool EndLockAccountForPhysicalMediaUpdateandSendOutHDD(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/UMS/UserService/UnlockAccountAfterPhysicalMediaUpdate", RequestNamespace="http://www.vendor.example/UMS/UserService", ResponseNamespace="http://www.vendor.example/UMS/UserService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool UnlockAccountAfterPhysicalMediaUpdate(string UserName)
        {
                object[] results;
            // One-value request whose bool reply in slot 0 comes from the service.
            results = this.Invoke("UnlockAccountAfterPhysicalMediaUpdate", new object[1] { UserName });
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginUnlockAccountAfterPhysicalMediaUpdate(string UserName, System.AsyncCallback callback, object asyncState) {
            // The asynchronous form sends the user name alone.
            return this.BeginInvoke("UnlockAccountAfterPhysicalMediaUpdate", new object[] { UserName }, callback, asyncState);
        }
        
        public bool EndUnlockAccountAfterPhysicalMediaUpdate(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/UMS/UserService/UnlockAccountAfterPhysicalMediaUpdateSendOutHDD", RequestNamespace="http://www.vendor.example/UMS/UserService", ResponseNamespace="http://www.vendor.example/UMS/UserService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool UnlockAccountAfterPhysicalMediaUpdateSendOutHDD(string UserName, int ServiceRequestID)
        {
                object[] results;
            // The int ServiceRequestID is boxed and sent second, after UserName.
            results = this.Invoke("UnlockAccountAfterPhysicalMediaUpdateSendOutHDD", new object[2] {UserName, ServiceRequestID});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Same two-value order as the blocking call.
        /// </summary>
        public System.IAsyncResult BeginUnlockAccountAfterPhysicalMediaUpdateSendOutHDD(string UserName, int ServiceRequestID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UnlockAccountAfterPhysicalMediaUpdateSendOutHDD", new object[] {
                        UserName,
                        ServiceRequestID}, callback, asyncState);
        }

        /// <summary>
        /// Reads the bool in slot 0 after the matching
        /// BeginUnlockAccountAfterPhysicalMediaUpdateSendOutHDD call has completed.
        /// </summary>
        public bool EndUnlockAccountAfterPhysicalMediaUpdateSendOutHDD(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
    }

    /// <summary>
    /// The header is serialized in the service's namespace. IsNullable=false means the root element
    /// is not written with a nil marker.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.vendor.example/UMS/UserService")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.vendor.example/UMS/UserService", IsNullable=false)]
    public class AuthHeader : System.Web.Services.Protocols.SoapHeader {

        /// <summary>
        /// Public fields are serialized as child elements of the header, in declared order, so
        /// UserName comes first.
        /// </summary>
        public string UserName;
        
        /// <summary>
        /// Sent alongside UserName in the header of each request whose method carries the
        /// SoapHeader attribute, which here is only GetUpdatesToRun.
        /// </summary>
        public string Password;
    }
}

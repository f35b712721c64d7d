/*
 * Acts as the client side of a SOAP web service. Each remote operation has a blocking method and a
 * Begin/End pair, and every one of them passes an operation name and an object array of arguments
 * to the Invoke, BeginInvoke or EndInvoke it inherits from SoapHttpClientProtocol. The base class
 * sends the arguments as a document/literal wrapped request to the instance's Url. It returns the
 * reply as an object array whose slot 0 is the return value and whose later slots hold the out or
 * ref values in declaration order. Recovery and _RecoveryInfo are the XML-serializable shapes
 * returned by the file-metadata operation.
 */
namespace CalnoNo.WSUtilities {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// Debuggers step over every method in this class. The binding attribute names the SOAP binding
    /// this proxy uses and its XML namespace, which is also the namespace each operation below
    /// gives its request and response elements.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="utilitiesSoap", Namespace="http://www.dorbevex.com/v2webservices/")]
    public class utilities : System.Web.Services.Protocols.SoapHttpClientProtocol {

        /// <summary>
        /// Sets the fixed endpoint. Every call through this instance goes there unless Url is
        /// reassigned before the call, because the base class reads Url each time it builds a
        /// request.
        /// </summary>
        public utilities() {
            this.Url = "https://ev5.dorbevex.com/RDSS1/protect/utilities.asmx";
        }

        /// <summary>
        /// Lets the caller pick the endpoint, for example a different server. The value is stored
        /// exactly as given.
        /// </summary>
        public utilities(string Url) {
            this.Url = Url;
        }

        /// <summary>
        /// The SOAP action is the service namespace plus the operation name. Wrapped style means
        /// the two arguments travel as child elements of one request element named after the
        /// operation, in the order they sit in the array passed to Invoke.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorbevex.com/v2webservices/getSpaceConsumedAndNumberOfComput" +
            "ers", RequestNamespace="http://www.dorbevex.com/v2webservices/", ResponseNamespace="http://www.dorbevex.com/v2webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] getSpaceConsumedAndNumberOfComputers(string strArgUsername, string strArgSystemName) {
            // Blocks until the reply arrives. A SOAP error reply surfaces as a SoapException and a
            // transport failure as a WebException, so in either case the cast below is never
            // reached.
            object[] results = this.Invoke("getSpaceConsumedAndNumberOfComputers", new object[] {
                        strArgUsername,
                        strArgSystemName});
            // Slot 0 holds the return value. The operation has no out or ref parameters, so the
            // reply has no further slot to read.
            return ((string[])(results[0]));
        }

        /// <summary>
        /// Starts the same request without blocking. The returned IAsyncResult must be handed to
        /// EndgetSpaceConsumedAndNumberOfComputers, which reads the reply and raises any error. The
        /// callback runs when the request completes, and asyncState comes back unchanged on the
        /// IAsyncResult.
        /// </summary>
        public System.IAsyncResult BegingetSpaceConsumedAndNumberOfComputers(string strArgUsername, string strArgSystemName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getSpaceConsumedAndNumberOfComputers", new object[] {
                        strArgUsername,
                        strArgSystemName}, callback, asyncState);
        }

        /// <summary>
        /// Waits if the request is still running, then unpacks the reply exactly as the blocking
        /// method does.
        /// </summary>
        public string[] EndgetSpaceConsumedAndNumberOfComputers(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string[])(results[0]));
        }
        
        /// <summary>
        /// Only strArgUsername is sent. The three out parameters exist only in the reply, so they
        /// are left out of the request array.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorbevex.com/v2webservices/getSpaceConsumed2", RequestNamespace="http://www.dorbevex.com/v2webservices/", ResponseNamespace="http://www.dorbevex.com/v2webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool getSpaceConsumed2(string strArgUsername, out System.Int64 lngOutSpaceUsed, out System.Int64 lngOutAccountSize, out string strTraceOut) {
            object[] results = this.Invoke(
                "getSpaceConsumed2", new object[] {
                    strArgUsername});
            // After the return value, the reply slots follow the out parameters' declaration
            // order: 1 is space used, 2 is account size and 3 is the trace text. For a reply of
            // (true, 500, 1000, "t"), lngOutSpaceUsed is 500, lngOutAccountSize is 1000,
            // strTraceOut is "t" and the method returns true.
            lngOutSpaceUsed = ((System.Int64)(results[1]));
            lngOutAccountSize = ((System.Int64)(results[2]));
            strTraceOut = ((string)(results[3]));
            // Unboxing needs the exact boxed type, and the serializer produces a bool here because
            // that is the declared return type.
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// The asynchronous start takes no out parameters, because their values only exist once the
        /// reply arrives. EndgetSpaceConsumed2 delivers them.
        /// </summary>
        public System.IAsyncResult BegingetSpaceConsumed2(string strArgUsername, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke(
                        "getSpaceConsumed2", new object[] {
                            strArgUsername}, callback, asyncState);
        }
        
        /// <summary>
        /// Reads the same slot layout as getSpaceConsumed2. Both methods depend on that single
        /// reply shape, so a change to one must be mirrored in the other.
        /// </summary>
        public bool EndgetSpaceConsumed2(System.IAsyncResult asyncResult, out System.Int64 lngOutSpaceUsed, out System.Int64 lngOutAccountSize, out string strTraceOut) {
            object[] results = this.EndInvoke(asyncResult);
            lngOutSpaceUsed = ((System.Int64)(results[1]));
            lngOutAccountSize = ((System.Int64)(results[2]));
            strTraceOut = ((string)(results[3]));
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Sends a string array plus two single strings. timeofrecovery goes as plain text, so the
        /// caller must produce whatever format the server expects.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorbevex.com/v2webservices/GetHttpListBulk", RequestNamespace="http://www.dorbevex.com/v2webservices/", ResponseNamespace="http://www.dorbevex.com/v2webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetHttpListBulk(string[] strarrInp, string timeofrecovery, string uname) {
            // The array is serialized as one element holding one child element per string, in
            // array order.
            object[] results = this.Invoke("GetHttpListBulk", new object[] {
                        strarrInp,
                        timeofrecovery,
                        uname});
            return ((string[])(results[0]));
        }
        
        /// <summary>
        /// Same request as GetHttpListBulk, started without blocking. Pair it with
        /// EndGetHttpListBulk using the returned IAsyncResult.
        /// </summary>
        public System.IAsyncResult BeginGetHttpListBulk(string[] strarrInp, string timeofrecovery, string uname, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetHttpListBulk", new object[] {
                        strarrInp,
                        timeofrecovery,
                        uname}, callback, asyncState);
        }
        
        /// <summary>
        /// Reads slot 0 as a string array, the same way the blocking method does.
        /// </summary>
        public string[] EndGetHttpListBulk(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string[])(results[0]));
        }
        
        /// <summary>
        /// errorMessage is a ref parameter. Its current value is sent as the fourth request part,
        /// and the server's value comes back in reply slot 1.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorbevex.com/v2webservices/getMetaDataAboutFilesToRecover", RequestNamespace="http://www.dorbevex.com/v2webservices/", ResponseNamespace="http://www.dorbevex.com/v2webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Recovery[] getMetaDataAboutFilesToRecover(string[] strarrInp, string timeofrecovery, string uname, ref string errorMessage) {
            object[] results = this.Invoke("getMetaDataAboutFilesToRecover", new object[] {
                        strarrInp,
                        timeofrecovery,
                        uname,
                        errorMessage});
            // The caller's value is overwritten on every successful call, whatever the returned
            // array holds, so read it after each call instead of relying on what was passed in.
            errorMessage = ((string)(results[1]));
            // Each Recovery in the result is filled by XmlSerializer from the elements matching
            // its public fields. Reply elements with no matching field are skipped.
            return ((Recovery[])(results[0]));
        }
        
        /// <summary>
        /// The ref parameter is split across the async pair. It is sent by value here and comes
        /// back through the out parameter of EndgetMetaDataAboutFilesToRecover.
        /// </summary>
        public System.IAsyncResult BegingetMetaDataAboutFilesToRecover(string[] strarrInp, string timeofrecovery, string uname, string errorMessage, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getMetaDataAboutFilesToRecover", new object[] {
                        strarrInp,
                        timeofrecovery,
                        uname,
                        errorMessage}, callback, asyncState);
        }
        
        /// <summary>
        /// Slot 1 supplies the error text and slot 0 the Recovery array, matching the blocking
        /// method's layout.
        /// </summary>
        public Recovery[] EndgetMetaDataAboutFilesToRecover(System.IAsyncResult asyncResult, out string errorMessage) {
            object[] results = this.EndInvoke(asyncResult);
            errorMessage = ((string)(results[1]));
            return ((Recovery[])(results[0]));
        }
        
        /// <summary>
        /// Mirrors GetHttpListBulk but sends one input string instead of an array. The other two
        /// arguments are the same, and so is the reply shape.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorbevex.com/v2webservices/Gethttplist1", RequestNamespace="http://www.dorbevex.com/v2webservices/", ResponseNamespace="http://www.dorbevex.com/v2webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] Gethttplist1(string strarrInp1, string timeofrecovery, string uname) {
            // Array order is wire order. Reordering these entries would send each value under
            // another parameter's element name.
            object[] results = this.Invoke("Gethttplist1", new object[] {
                        strarrInp1,
                        timeofrecovery,
                        uname});
            return ((string[])(results[0]));
        }
        
        /// <summary>
        /// Starts Gethttplist1 without blocking. Pair it with EndGethttplist1.
        /// </summary>
        public System.IAsyncResult BeginGethttplist1(string strarrInp1, string timeofrecovery, string uname, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Gethttplist1", new object[] {
                        strarrInp1,
                        timeofrecovery,
                        uname}, callback, asyncState);
        }
        
        /// <summary>
        /// Reads the string array from slot 0.
        /// </summary>
        public string[] EndGethttplist1(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string[])(results[0]));
        }

        /// <summary>
        /// Takes no arguments, so an empty array is passed and the request is a bare wrapper
        /// element.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorbevex.com/v2webservices/doesClientHaveConnectionToServer", RequestNamespace="http://www.dorbevex.com/v2webservices/", ResponseNamespace="http://www.dorbevex.com/v2webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int doesClientHaveConnectionToServer() {
            object[] results = this.Invoke("doesClientHaveConnectionToServer", new object[0]);
            // Returns whatever integer code the server sends. No meaning is given to its values
            // here.
            return ((int)(results[0]));
        }
        
        /// <summary>
        /// Non-blocking form of the connection check. It still needs
        /// EndDoesClientHaveConnectionToServer to get the result or raise the error.
        /// </summary>
        public System.IAsyncResult BegindoesClientHaveConnectionToServer(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("doesClientHaveConnectionToServer", new object[0], callback, asyncState);
        }
        
        /// <summary>
        /// A transport failure raises its exception here rather than returning a code.
        /// </summary>
        public int EnddoesClientHaveConnectionToServer(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }        
        
        /// <summary>
        /// The SOAP action string is split across two literals only for length. The pieces join
        /// into the service namespace plus the operation name.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorbevex.com/v2webservices/recoverFileGivenUserCredentialsAnd" +
            "FullyQualifiedPath", RequestNamespace="http://www.dorbevex.com/v2webservices/", ResponseNamespace="http://www.dorbevex.com/v2webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] recoverFileGivenUserCredentialsAndFullyQualifiedPath(string strSystemname, string clientpath, string username) {
            // Sends system name, client path and user name in that order. Wrapped style names each
            // element after its parameter and takes the value from the matching array position.
            object[] results = this.Invoke("recoverFileGivenUserCredentialsAndFullyQualifiedPath", new object[] {
                        strSystemname,
                        clientpath,
                        username});
            return ((string[])(results[0]));
        }
        
        /// <summary>
        /// Starts the recovery request without blocking. Pair it with
        /// EndrecoverFileGivenUserCredentialsAndFullyQualifiedPath.
        /// </summary>
        public System.IAsyncResult BeginrecoverFileGivenUserCredentialsAndFullyQualifiedPath(string strSystemname, string clientpath, string username, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("recoverFileGivenUserCredentialsAndFullyQualifiedPath", new object[] {
                        strSystemname,
                        clientpath,
                        username}, callback, asyncState);
        }
        
        /// <summary>
        /// Reads slot 0 as a string array, as the blocking form does.
        /// </summary>
        public string[] EndrecoverFileGivenUserCredentialsAndFullyQualifiedPath(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string[])(results[0]));
        }
        
        /// <summary>
        /// vbkpk carries every identifier to delete in one request. The single bool is the only
        /// outcome reported, with no per-item status.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorbevex.com/v2webservices/DeleteFilesInBulk", RequestNamespace="http://www.dorbevex.com/v2webservices/", ResponseNamespace="http://www.dorbevex.com/v2webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool DeleteFilesInBulk(string[] vbkpk, string uname) {
            object[] results = this.Invoke("DeleteFilesInBulk", new object[] {
                        vbkpk,
                        uname});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Non-blocking form of the bulk delete. The bool is only available from
        /// EndDeleteFilesInBulk.
        /// </summary>
        public System.IAsyncResult BeginDeleteFilesInBulk(string[] vbkpk, string uname, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeleteFilesInBulk", new object[] {
                        vbkpk,
                        uname}, callback, asyncState);
        }
        
        /// <summary>
        /// Slot 0 is the bool the server returned.
        /// </summary>
        public bool EndDeleteFilesInBulk(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorbevex.com/v2webservices/getServerVersion", RequestNamespace="http://www.dorbevex.com/v2webservices/", ResponseNamespace="http://www.dorbevex.com/v2webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public long getServerVersion() {
            // The version comes back as a 64-bit number in slot 0.
            object[] results = this.Invoke("getServerVersion", new object[0]);
            return ((long)(results[0]));
        }
        
        /// <summary>
        /// Non-blocking version query. Pair it with EndgetServerVersion.
        /// </summary>
        public System.IAsyncResult BegingetServerVersion(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getServerVersion", new object[0], callback, asyncState);
        }
        
        /// <summary>
        /// Unboxes slot 0 as long, the declared result type.
        /// </summary>
        public long EndgetServerVersion(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((long)(results[0]));
        }
        
        /// <summary>
        /// Five values are sent. argStrErrorMessage is an out parameter, so it is not in the
        /// request and is only read from reply slot 1.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorbevex.com/v2webservices/sendEmail2", RequestNamespace="http://www.dorbevex.com/v2webservices/", ResponseNamespace="http://www.dorbevex.com/v2webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool sendEmail2(string strTOAddress, string strFromAddress, string strSubject, string strBody, bool blnIsHtmlFormat, out string argStrErrorMessage) {
            object[] results = this.Invoke("sendEmail2", new object[] {
                        strTOAddress,
                        strFromAddress,
                        strSubject,
                        strBody,
                        blnIsHtmlFormat});
            // Slot 1 holds the error text and slot 0 the success flag.
            argStrErrorMessage = ((string)(results[1]));
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// The error text has no place in the request. It is returned by EndsendEmail2.
        /// </summary>
        public System.IAsyncResult BeginsendEmail2(string strTOAddress, string strFromAddress, string strSubject, string strBody, bool blnIsHtmlFormat, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("sendEmail2", new object[] {
                        strTOAddress,
                        strFromAddress,
                        strSubject,
                        strBody,
                        blnIsHtmlFormat}, callback, asyncState);
        }
        
        /// <summary>
        /// Reads the same two slots as sendEmail2.
        /// </summary>
        public bool EndsendEmail2(System.IAsyncResult asyncResult, out string argStrErrorMessage) {
            object[] results = this.EndInvoke(asyncResult);
            argStrErrorMessage = ((string)(results[1]));
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Sends the same five values as sendEmail2, but its reply holds only the bool, so no error
        /// text reaches the caller.
        /// </summary>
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
        
        /// <summary>
        /// Non-blocking form of sendEmail. Pair it with EndsendEmail.
        /// </summary>
        public System.IAsyncResult BeginsendEmail(string strTOAddress, string strFromAddress, string strSubject, string strBody, bool blnIsHtmlFormat, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("sendEmail", new object[] {
                        strTOAddress,
                        strFromAddress,
                        strSubject,
                        strBody,
                        blnIsHtmlFormat}, callback, asyncState);
        }
        
        /// <summary>
        /// Only slot 0 exists in this operation's reply.
        /// </summary>
        public bool EndsendEmail(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }

        /// <summary>
        /// Sends the source first, then the user name. The server's text returns in slot 1
        /// alongside the bool in slot 0.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorbevex.com/v2webservices/setSourceOfAccountFromCookie", RequestNamespace="http://www.dorbevex.com/v2webservices/", ResponseNamespace="http://www.dorbevex.com/v2webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool setSourceOfAccountFromCookie(string argStrSource, string argStrUsername, out string argStrErrorMessage) {
            object[] results = this.Invoke("setSourceOfAccountFromCookie", new object[] {
                        argStrSource,
                        argStrUsername});
            argStrErrorMessage = ((string)(results[1]));
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// The out error text is delivered by EndsetSourceOfAccountFromCookie, not here.
        /// </summary>
        public System.IAsyncResult BeginsetSourceOfAccountFromCookie(string argStrSource, string argStrUsername, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("setSourceOfAccountFromCookie", new object[] {
                        argStrSource,
                        argStrUsername}, callback, asyncState);
        }
        
        /// <summary>
        /// Same slot layout as the blocking method.
        /// </summary>
        public bool EndsetSourceOfAccountFromCookie(System.IAsyncResult asyncResult, out string argStrErrorMessage) {
            object[] results = this.EndInvoke(asyncResult);
            argStrErrorMessage = ((string)(results[1]));
            return ((bool)(results[0]));
        }        
        
        /// <summary>
        /// All four strings, including strPassword, go in the request body. The two out strings are
        /// read from slots 1 and 2 in declaration order.
        /// </summary>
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
        
        /// <summary>
        /// Sends the four account fields without blocking. Both out strings come from
        /// EndCreateTrialAccount.
        /// </summary>
        public System.IAsyncResult BeginCreateTrialAccount(string strFirstName, string strUserName, string strPassword, string strEmail, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CreateTrialAccount", new object[] {
                        strFirstName,
                        strUserName,
                        strPassword,
                        strEmail}, callback, asyncState);
        }
        
        /// <summary>
        /// Slot 1 feeds the first out string, slot 2 the trace log and slot 0 the result.
        /// </summary>
        public bool EndCreateTrialAccount(System.IAsyncResult asyncResult, out string strInfiniscaleResponse, out string strTraceLog) {
            object[] results = this.EndInvoke(asyncResult);
            strInfiniscaleResponse = ((string)(results[1]));
            strTraceLog = ((string)(results[2]));
            return ((bool)(results[0]));
        }

        /// <summary>
        /// Sends only the system name. The error text comes back in slot 1.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorbevex.com/v2webservices/logSystemName", RequestNamespace="http://www.dorbevex.com/v2webservices/", ResponseNamespace="http://www.dorbevex.com/v2webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool logSystemName(string argStrSystemName, out string strErrorMessage) {
            object[] results = this.Invoke("logSystemName", new object[] {
                        argStrSystemName});
            strErrorMessage = ((string)(results[1]));
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Non-blocking form. Pair it with EndlogSystemName.
        /// </summary>
        public System.IAsyncResult BeginlogSystemName(string argStrSystemName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("logSystemName", new object[] {
                        argStrSystemName}, callback, asyncState);
        }
        
        /// <summary>
        /// Reads error text and result from the same slots as logSystemName.
        /// </summary>
        public bool EndlogSystemName(System.IAsyncResult asyncResult, out string strErrorMessage) {
            object[] results = this.EndInvoke(asyncResult);
            strErrorMessage = ((string)(results[1]));
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Differs from logSystemName only by the extra marketing-source argument, sent second. The
        /// reply layout is the same.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorbevex.com/v2webservices/logSystemName2", RequestNamespace="http://www.dorbevex.com/v2webservices/", ResponseNamespace="http://www.dorbevex.com/v2webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool logSystemName2(string argStrSystemName, string argStrMarketingSource, out string strErrorMessage) {
            object[] results = this.Invoke("logSystemName2", new object[] {
                        argStrSystemName,
                        argStrMarketingSource});
            strErrorMessage = ((string)(results[1]));
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Non-blocking form. Pair it with EndlogSystemName2.
        /// </summary>
        public System.IAsyncResult BeginlogSystemName2(string argStrSystemName, string argStrMarketingSource, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("logSystemName2", new object[] {
                        argStrSystemName,
                        argStrMarketingSource}, callback, asyncState);
        }
        
        /// <summary>
        /// Same two-slot reply as the blocking method.
        /// </summary>
        public bool EndlogSystemName2(System.IAsyncResult asyncResult, out string strErrorMessage) {
            object[] results = this.EndInvoke(asyncResult);
            strErrorMessage = ((string)(results[1]));
            return ((bool)(results[0]));
        }
    }

    /// <summary>
    /// XmlSerializer maps each public field to a child element of the same name in this namespace.
    /// Renaming a field changes the element it expects, so the renamed field stays unfilled when a
    /// reply is read.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.dorbevex.com/v2webservices/")]
    public class Recovery {
        
        public string DownLoadPath;

        public string VSystemName;

        public string FileName;

        /// <summary>
        /// Read from a wrapper element with one _RecoveryInfo per child. If the element is absent,
        /// the field keeps its default of null.
        /// </summary>
        public _RecoveryInfo[] AdditionalInfo;
    }
    
    /// <summary>
    /// Describes each entry nested in Recovery.AdditionalInfo. Its fields follow the same
    /// name-to-element rule as Recovery.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.dorbevex.com/v2webservices/")]
    public class _RecoveryInfo {
        
        public string VListPK;
        
        public string DeltaPK;
        
        public string ServerFileName;
        
        public string ClientFileName;
        
        /// <summary>
        /// If the element is absent from a reply, this stays at false, the field's default.
        /// </summary>
        public bool IsCompressed;
    }
}

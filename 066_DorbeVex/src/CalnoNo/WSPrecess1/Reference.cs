// The web service proxy of the data server's data processing service (wsprocess1.asmx), which the
// first commit does not hold: the members CalnoNo calls, in the form of the generated proxies
// beside it.
#pragma warning disable 1591

namespace CalnoNo.WSPrecess1 {
    using System.Web.Services.Protocols;

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="wsprocess1Soap", Namespace="http://tempuri.org/")]
    public class wsprocess1 : System.Web.Services.Protocols.SoapHttpClientProtocol {

        /// <remarks/>
        [SoapDocumentMethodAttribute("http://tempuri.org/GetDetails", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public string GetDetails(string username) {
            object[] results = this.Invoke("GetDetails", new object[] {
                        username});
            return ((string)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginGetDetails(string username, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetDetails", new object[] {
                        username}, callback, asyncState);
        }

        /// <remarks/>
        public string EndGetDetails(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }

        /// <remarks/>
        [SoapDocumentMethodAttribute("http://tempuri.org/getusedspace", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public string getusedspace(string username, string password) {
            object[] results = this.Invoke("getusedspace", new object[] {
                        username,
                        password});
            return ((string)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult Begingetusedspace(string username, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getusedspace", new object[] {
                        username,
                        password}, callback, asyncState);
        }

        /// <remarks/>
        public string Endgetusedspace(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }

        /// <remarks/>
        [SoapDocumentMethodAttribute("http://tempuri.org/getenckey", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public string getenckey(string username, string password) {
            object[] results = this.Invoke("getenckey", new object[] {
                        username,
                        password});
            return ((string)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult Begingetenckey(string username, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getenckey", new object[] {
                        username,
                        password}, callback, asyncState);
        }

        /// <remarks/>
        public string Endgetenckey(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
    }
}

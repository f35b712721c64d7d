// The web service proxy of the data server's authentication service (auth.asmx), which the first
// commit does not hold: the members CalnoNo calls, in the form of the generated proxies beside it.
#pragma warning disable 1591

namespace CalnoNo.WSAuthetication {
    using System.Web.Services.Protocols;

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="authSoap", Namespace="http://tempuri.org/")]
    public class auth : System.Web.Services.Protocols.SoapHttpClientProtocol {

        /// <remarks/>
        [SoapDocumentMethodAttribute("http://tempuri.org/CheckValidity", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public string CheckValidity(string login, string version) {
            object[] results = this.Invoke("CheckValidity", new object[] {
                        login,
                        version});
            return ((string)(results[0]));
        }

        /// <remarks/>
        [SoapDocumentMethodAttribute("http://tempuri.org/Authenticate", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public bool Authenticate(string login, string password) {
            object[] results = this.Invoke("Authenticate", new object[] {
                        login,
                        password});
            return ((bool)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginAuthenticate(string login, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Authenticate", new object[] {
                        login,
                        password}, callback, asyncState);
        }

        /// <remarks/>
        public bool EndAuthenticate(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
    }
}

// The web service proxy of the global server's users service (wsUsers.asmx), which tells the data
// server of a login and which the first commit does not hold: the members CalnoNo calls, in the
// form of the generated proxies beside it.
#pragma warning disable 1591

namespace CalnoNo.WSPelnoTia {
    using System.Web.Services.Protocols;

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="wsUsersSoap", Namespace="http://tempuri.org/")]
    public class wsUsers : System.Web.Services.Protocols.SoapHttpClientProtocol {

        /// <remarks/>
        [SoapDocumentMethodAttribute("http://tempuri.org/GetUserIp", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public string GetUserIp(string login) {
            object[] results = this.Invoke("GetUserIp", new object[] {
                        login});
            return ((string)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginGetUserIp(string login, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetUserIp", new object[] {
                        login}, callback, asyncState);
        }

        /// <remarks/>
        public string EndGetUserIp(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
    }
}

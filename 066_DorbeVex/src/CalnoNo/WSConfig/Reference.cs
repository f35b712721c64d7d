// The web service proxy of the data server's config service (wsconfig.asmx, its address in
// Settings.CalnoNo_WSConfig_wsconfig), which the first commit does not hold: the members CalnoNo
// calls, in the form of the generated proxies beside it.
#pragma warning disable 1591

namespace CalnoNo.WSConfig {
    using System.Web.Services.Protocols;

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="wsconfigSoap", Namespace="http://tempuri.org/")]
    public class wsconfig : System.Web.Services.Protocols.SoapHttpClientProtocol {

        /// <remarks/>
        public wsconfig() {
            this.Url = global::CalnoNo.Properties.Settings.Default.CalnoNo_WSConfig_wsconfig;
        }

        /// <remarks/>
        [SoapDocumentMethodAttribute("http://tempuri.org/changepwd", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public string changepwd(string login, string password, string newPassword) {
            object[] results = this.Invoke("changepwd", new object[] {
                        login,
                        password,
                        newPassword});
            return ((string)(results[0]));
        }
    }
}

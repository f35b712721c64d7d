/*
 * Declares an email service contract whose single operation, sendEmail2, takes recipient, sender,
 * subject, body and an HTML flag, and returns a success flag with an error message.
 */
#pragma warning disable 1591

namespace VALSAFEN.Contracts.BackupServer.RDSS {
    [System.Runtime.Serialization.DataContractAttribute()]
    public class sendEmail2Response {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool sendEmail2Result { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string argStrErrorMessage { get; set; }
    }

    /// <summary>
    /// XmlSerializerFormat makes this operation's messages use XmlSerializer, which writes the
    /// public read-write properties of sendEmail2Response.
    /// </summary>
    [System.ServiceModel.ServiceContractAttribute(Namespace = "http://www.datakeeper.example/Utilities/")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    public interface IEmailUtilities {

        [System.ServiceModel.OperationContractAttribute(Action = "http://www.datakeeper.example/Utilities/sendEmail2")]
        sendEmail2Response sendEmail2(string strTOAddress, string strFromAddress, string strSubject, string strBody, bool blnIsHtmlFormat);
    }
}

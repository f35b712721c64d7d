/*
 * Declares a SOAP mail contract that uses XmlSerializer and fixed Action strings, so the client
 * and server must agree on those exact values. The two send operations report success as a bool
 * and return error text through an out parameter. SendBackupReport takes a request object and
 * returns a result object instead.
 */
using System;
using System.ServiceModel;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.EmailRelay
{
    [ServiceContract(Namespace = "http://www.dorbevex.com/Utilities/")]
    [XmlSerializerFormat]
    [EndpointIdentifier("EmailUtilities", EndpointIdentifierAttribute.SerializerTypes.Xml)]
    public interface IEmailUtilities
    {
        [OperationContract(Action = "http://www.dorbevex.com/Utilities/sendEmail2")]
        bool sendEmail2(string strTOAddress, string strFromAddress, string strSubject, string strBody, bool blnIsHtmlFormat, out string argStrErrorMessage);
        [OperationContract(Action = "http://www.dorbevex.com/Utilities/SendBackupReport")]
        SendBackupReportResult SendBackupReport(SendBackupReportRequest request);
        [OperationContract(Action = "http://www.dorbevex.com/Utilities/sendEmail2ForBackupServers")]
        bool sendEmail2ForBackupServers(string strTOAddress, string strFromAddress, string strSubject, string strBody, bool blnIsHtmlFormat, out string argStrErrorMessage);
    }
}

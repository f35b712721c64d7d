/*
 * Declares an XmlSerializer WCF contract whose one operation reports a stored file to the server,
 * returning a ReturnCode plus an error text and an inserted baseline key through out parameters.
 */
using VALSAFEN.Contracts.Shared;
using System.ServiceModel;

namespace VALSAFEN.Contracts.BackupServer.RDSS
{
    [XmlSerializerFormat]
    [ServiceContract(Namespace = "http://www.archive-host.example/protect/")]
    [EndpointIdentifier("RDSS_Protect", EndpointIdentifierAttribute.SerializerTypes.Default)]
    public interface IProtect
    {
        /// <summary>
        /// actualfile_size, encryptedfile_size and cachefilesize are int, so they stop at
        /// 2,147,483,647, while lngFileSizeInBytesFromClient is a long; isdelta and iIsCompressed
        /// are ints rather than bools, and the token comes last, after the out parameters.
        /// </summary>
        [OperationContract(Action = "http://www.archive-host.example/protect/protect2", ReplyAction = "*")]
        ReturnCode protect2(
            string username,
            string password,
            string actualfile_name,
            string actualfile_path,
            int actualfile_size,
            string encryptedfile_name,
            int encryptedfile_size,
            string encryptedfile_path,
            string clientdate,
            int isdelta,
            string systemname,
            int cachefilesize,
            string uniquekey,
            int iIsCompressed,
            long lngFileSizeInBytesFromClient,
            long lngBaselinePkForThisDelta,
            out string argStrOutErrorDesc,
            out long argLngBaselinePkInserted,
            string token);
    }
}

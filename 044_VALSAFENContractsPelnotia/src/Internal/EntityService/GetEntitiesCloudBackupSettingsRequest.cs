/*
 * Empty request contract: the call sends no parameters in the message body.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class GetEntitiesCloudBackupSettingsRequest
    {
    }
}

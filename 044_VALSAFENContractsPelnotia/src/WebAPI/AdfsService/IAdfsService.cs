/*
 * WCF service contract with one operation, which takes a GetAdfsClaimsRequest and returns a
 * GetAdfsClaimsResult, tagged "WebAPI_AdfsService" with the DataContract serializer type.
 */
using VALSAFEN.Contracts.Pelnotia.DataContracts.Adfs;
using VALSAFEN.Contracts.Shared;
using System.ServiceModel;

namespace VALSAFEN.Contracts.Pelnotia.WebAPI.AdfsService {

    [ServiceContract]
    [EndpointIdentifier("WebAPI_AdfsService", EndpointIdentifierAttribute.SerializerTypes.DataContract)]
    public interface IAdfsService {

        [OperationContract]
        GetAdfsClaimsResult GetAdfsClaims(GetAdfsClaimsRequest request);
    }
}

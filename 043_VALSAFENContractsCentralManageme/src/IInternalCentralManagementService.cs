/*
 * A WCF contract with three request-reply operations: one changes account events, and two push a
 * history event out and return a response. ChangeAccountEvents is not marked one-way, so callers
 * still wait for it and see its faults. Clients bind by the Name and Namespace in ServiceContract,
 * not by the interface name.
 */
using VALSAFEN.Contracts.CentralManagement.Data.Requests;
using VALSAFEN.Contracts.Shared;
using System.ServiceModel;

namespace VALSAFEN.Contracts.CentralManagement
{
    [ServiceContract(Name = "InternalCentralManagementService", Namespace = "http://www.dorbevex.com/2015/06/")]
    [EndpointIdentifier("CM_InternalCentralManagementService")]
    public interface IInternalCentralManagementService
    {
        [OperationContract]
        void ChangeAccountEvents(ChangeAccountEventsRequest request);

        [OperationContract]
        PushHistoryEventToConnectWiseResponse PushHistoryEventToConnectWise(PushHistoryEventToConnectWiseRequest request);

        [OperationContract]
        PushHistoryEventToAutoTaskResponse PushHistoryEventToAutoTask(PushHistoryEventToAutoTaskRequest request);
    }
}

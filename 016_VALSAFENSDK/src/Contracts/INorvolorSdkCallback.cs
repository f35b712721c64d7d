/*
 * Defines the calls the service makes back to a client over the duplex session of INorvolorSdk:
 * one-way job and token notifications, and three request-reply queries.
 */
using System.ServiceModel;
using VALSAFEN.SDK.Contracts.DataContracts;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using VALSAFEN.SDK.Contracts.DataContracts.Responses;
using VALSAFEN.SDK.Contracts.Faults;

namespace VALSAFEN.SDK.Contracts
{
    [ServiceContract]
    public interface INorvolorSdkCallback
    {
        [OperationContract(IsOneWay = true)]
        void JobStarted(JobSessionContract session);

        [OperationContract(IsOneWay = true)]
        void JobProgress(JobSessionContract session);

        [OperationContract(IsOneWay = true)]
        void JobCompleted(JobSessionContract session);

        [OperationContract(IsOneWay = true)]
        void JobEvents(JobEventsContract jobEvents);

        [OperationContract(IsOneWay = true)]
        void ServerAuthTokenExpired(ServerAuthTokenExpiredContract serverAuthTokenExpiredContract);

        [OperationContract(IsOneWay = true)]
        void KeepAlive();

        /// <summary>
        /// Unlike the notifications above, these three calls are request-reply, so the service
        /// waits for the client's answer and a slow client handler holds up the service side.
        /// </summary>
        [OperationContract(IsOneWay = false)]
        bool IsBackupAllowed(string userName);

        [OperationContract(IsOneWay = false)]
        IsFileInfectedResponse IsFileInfected(string filePath);

        [OperationContract(IsOneWay = false)]
        bool IsScanForInfectionEnabled();
    }
}

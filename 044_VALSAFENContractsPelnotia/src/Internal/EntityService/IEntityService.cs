/*
 * Declares the internal WCF contract for entity configuration, registered as
 * Internal_EntityService. It covers outbound API and error-email settings, ticketing integrations
 * and their monitoring tickets, monitoring settings, differences for sync, entity ancestry and
 * integrator users. Most calls take one request object and return a result object or a list.
 * GetEntityInfo and GetNotMonitoredAccounts declare InvalidEntityIdFault, so that failure reaches
 * a WCF client as a typed FaultException<InvalidEntityIdFault> rather than a generic fault.
 */
using System.Collections.Generic;
using System.ServiceModel;
using VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.EntityService;
using VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.EntityService.Requests;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [ServiceContract]
	[EndpointIdentifier("Internal_EntityService")]
    public interface IEntityService
    {
        [OperationContract]
        List<OutboundApiConfig> GetOutboundApiConfigs(GetOutboundApiConfigsRequest request);

        [OperationContract]
        List<ErrorWarningEmailConfig> GetErrorWarningEmailsConfigs(GetErrorWarningEmailConfigsRequest request);

        [OperationContract]
        [FaultContract(typeof(InvalidEntityIdFault))]
        EntityInfo GetEntityInfo(int entityId);

        [OperationContract]
        [FaultContract(typeof(InvalidEntityIdFault))]
        List<string> GetNotMonitoredAccounts(List<string> accounts);

        [OperationContract]
        GetConnectWiseConfigurationsResult GetConnectWiseConfigurations(GetConnectWiseConfigurationsRequest request);

        [OperationContract]
        GetAutotaskConfigurationsResult GetAutotaskConfigurations(GetAutotaskConfigurationsRequest request);

		[OperationContract]
		SetAutotaskPushMonitoringTicketsOutputResult SetAutotaskPushMonitoringTicketsOutput(SetAutotaskPushMonitoringTicketsOutputRequest request);

		[OperationContract]
		GetConnectWiseMonitoringTicketsResult GetConnectWiseMonitoringTickets(GetConnectWiseMonitoringTicketsRequest request);

        [OperationContract]
        GetConnectWiseDelayedTicketsResult GetConnectWiseDelayedTickets(GetConnectWiseDelayedTicketsRequest request);

        /// <summary>
        /// The request type is spelled GetAutoTaskMonitoringTicketsRequest, with a capital T, and
        /// the result type is GetAutotaskTicketsResult, so search for both spellings.
        /// </summary>
        [OperationContract]
        GetAutotaskTicketsResult GetAutotaskMonitoringTickets(GetAutoTaskMonitoringTicketsRequest request);

        [OperationContract]
        SetConnectWisePushMonitoringTicketsOutputResult SetConnectWisePushMonitoringTicketsOutput(SetConnectWisePushMonitoringTicketsOutputRequest request);

		[OperationContract]
		List<MonitoringSettings> GetMonitoringSettings(GetMonitoringSettingsRequest request);

        [OperationContract]
        GetMonitoringAbnormalBackupScopeSettingsResult GetMonitoringAbnormalBackupScopeSettings(GetMonitoringAbnormalBackupScopeSettingsRequest request);

        [OperationContract]
        GetEntityDifferenceForSyncResult GetEntityDifferenceForSync(GetEntityDifferenceForSyncRequest request);

        /// <summary>
        /// Kept apart from GetEntityDifferenceForSync, so entity data and monitoring settings are
        /// fetched by two separate calls.
        /// </summary>
        [OperationContract]
        GetEntityMonitoringSettingsDifferenceForSyncResult GetEntityMonitoringSettingsDifferenceForSync(GetEntityMonitoringSettingsDifferenceForSyncRequest request);
        
        [OperationContract]
        GetEntitiesAncestorsResult GetEntitiesAncestors(GetEntitiesAncestorsRequest request);

        [OperationContract]
        GetCaIntegratorsResult GetCaIntegrators(GetCaIntegratorsRequest request);

        [OperationContract]
        GetCaUsersForIntegratorResult GetCaUsersForIntegrator(GetCaUsersForIntegratorRequest request);

    }
}

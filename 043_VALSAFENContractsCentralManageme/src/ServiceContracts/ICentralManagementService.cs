using VALSAFEN.Contracts.CentralManagement.Data.Responses;
using VALSAFEN.Contracts.CentralManagement.DataContracts;
using VALSAFEN.Contracts.CentralManagement.Faults;
using VALSAFEN.Contracts.Shared;

using System.ServiceModel;
using System.Threading.Tasks;

namespace VALSAFEN.Contracts.CentralManagement.ServiceContracts {
    /// <summary> 
    /// Service Contract for the Central Management Service (CMS).
    /// </summary>
    [ServiceContract( Name = "CentralManagementService", Namespace = "http://www.vendor.example/2012/02/" )]
    [EndpointIdentifierAttribute( "CM_CentralManagementService", EndpointIdentifierAttribute.SerializerTypes.Json )]
    public interface ICentralManagementService {
        /// <summary>
        /// Returns settings of the System.
        /// </summary>
        /// <param name="systemName">System name identifier.</param>
        /// <param name="accountUsername">Account name currently logged in.</param>
        /// <param name="authenticationToken">Authentication token of the devie.</param>
        /// <returns>Settings stored in the CMS.</returns>
        [OperationContract]
        [FaultContract( typeof( System.Configuration.ConfigurationErrorsException ) )]
        [FaultContract( typeof( System.InvalidCastException ) )]
        [FaultContract( typeof( ClientServiceFault ) )]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        Settings GetSettings( string systemName, string accountUsername, string authenticationToken );

        /// <summary>
        /// Returns settings of the System.
        /// </summary>
        /// <param name="authenticationToken">Authentication token of the AppUser.</param>
        /// <returns>Settings stored in the CMS.</returns>
        [OperationContract]
        [FaultContract( typeof( System.Configuration.ConfigurationErrorsException ) )]
        [FaultContract( typeof( System.InvalidCastException ) )]
        [FaultContract( typeof( ClientServiceFault ) )]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        Settings GetSettingsForAppUser( string authenticationToken );

        /// <summary>
        /// Event logging.
        /// Backup Engine sends an Event whenever it wants to log new Product Event.
        /// </summary>
        /// <param name="event">Event the Backup Engine is sending.</param>
        /// <param name="authenticationToken">Authentication token of the devie.</param>
        /// <param name="authenticationTokenType">Type of the enitity the authentication token belogs to.</param>
        [OperationContract]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        void LogEvent( Event @event, string authenticationToken, AccountType? authenticationTokenType = null );

        /// <summary>
        /// Logs a Recovery Event. SYNC VERSION.
        /// </summary>
        /// <param name="rcoveryEvent">The event.</param>
        /// <param name="authenticationToken">Authentication token of the sender.</param>
        /// <param name="authenticationTokenType">Type of the authentication token's entity.</param>
        [OperationContract]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        void LogRecoveryEventSync( IncomingRecoveryEvent rcoveryEvent, string authenticationToken, AccountType? authenticationTokenType = null );

        /// <summary>
        /// Logs a client update event (a check's verdict or an update's outcome).
        /// </summary>
        /// <param name="clientUpdateEvent">The event.</param>
        /// <param name="authenticationToken">Authentication token of the sender.</param>
        /// <param name="authenticationTokenType">Type of the authentication token's entity.</param>
        [OperationContract]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        void LogClientUpdateEvent( IncomingClientUpdateEvent clientUpdateEvent, string authenticationToken, AccountType? authenticationTokenType = null );

        /// <summary>
        /// Logs a migration snapshot event (the outcome of a migration pass).
        /// </summary>
        [OperationContract]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        void LogMigrationSnapshotEvent( IncomingMigrationSnapshotEvent migrationSnapshotEvent, string authenticationToken, AccountType? authenticationTokenType = null );

        /// <summary>
        /// Logs a Recovery Event.
        /// </summary>
        /// <param name="rcoveryEvent">The event.</param>
        /// <param name="authenticationToken">Authentication token of the sender.</param>
        /// <param name="authenticationTokenType">Type of the authentication token's entity.</param>
        /// <returns>An empty task.</returns>
        [OperationContract]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        Task LogRecoveryEventAsync( IncomingRecoveryEvent rcoveryEvent, string authenticationToken, AccountType? authenticationTokenType = null );

        /// <summary>
        /// Loads all history record events of a particular entity.
        /// </summary>
        /// <param name="entityId">Id of the entity whose records we are retrieving.</param>
        /// <param name="filter">Filter to apply additional filtering on the list.</param>
        /// <param name="authenticationToken">Authentication token of the sender.</param>
        /// <param name="cultureName">Name of the culture.</param>
        [OperationContract]
        [FaultContract( typeof( ClientServiceFault ) )]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        [FaultContract( typeof( System.NotSupportedException ) )]
        HistoryRecoveryEvents GetHistoryRecoveryEventsForEntity( int entityId, HistoryRecoveryEventFilter filter, string authenticationToken, string cultureName = null );

        /// <summary>
        /// Loads Monitor Events.
        /// </summary>
        /// <param name="monitoredUsernames">Username of che user whose events we are loading.</param>
        /// <param name="filter">Additional filter.</param>
        /// <param name="authenticationToken">Authentication token of the requestor.</param>
        /// <returns>Mixture of Events with PurgeCount information.</returns>
        [OperationContract]
        [FaultContract( typeof( ClientServiceFault ) )]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        [FaultContract( typeof( System.NotSupportedException ) )]
        MonitorEvents GetMonitorEvents( System.Collections.Generic.List<string> monitoredUsernames, EventFilter filter, string authenticationToken, string cultureName = null );

        /// <summary>
        /// Loads Monitor Events.
        /// </summary>
        /// <param name="monitoredUsernames">Username of che user whose events we are loading.</param>
        /// <param name="authenticationToken">Authentication token of the requestor.</param>
        /// <returns>Mixture of Events with PurgeCount information.</returns>
        [OperationContract]
        [FaultContract( typeof( ClientServiceFault ) )]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        [FaultContract( typeof( System.NotSupportedException ) )]
        System.Collections.Generic.List<MonitorEvent> GetMonitorEventsForReport( System.Collections.Generic.List<string> monitoredUsernames, string authenticationToken );

        /// <summary>
        /// Removes Monitor Events older than and including date
        /// </summary>
        /// <param name="filter">Filter</param>
        /// <param name="authenticationToken">Authentication token of the requestor.</param>
        /// <param name="tokenAccountType">Type of the account for the <c>authenticationToken</c>.</param>
        [OperationContract]
        [FaultContract( typeof( ClientServiceFault ) )]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        void RemoveMonitorEvents( RemoveMonitorEventFilter filter, string authenticationToken, AccountType? tokenAccountType );

        /// <summary>
        /// Loads Monitor Events from the History Events table. This only loads last 2 weeks.
        /// </summary>
        /// <param name="monitoredUsernames">Username of che user whose events we are loading.</param>
        /// <param name="filter">Additional filter.</param>
        /// <param name="authenticationToken">Authentication token of the requestor.</param>
        /// <param name="cultureName">Name of the culture.</param>
        /// <returns>Mixture of Events with PurgeCount information.</returns>
        [OperationContract]
        [FaultContract( typeof( ClientServiceFault ) )]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        [FaultContract( typeof( System.NotSupportedException ) )]
        HistoryEvents GetHistoryEvents( System.Collections.Generic.List<string> monitoredUsernames, EventFilter filter, string authenticationToken, string cultureName = null );

        /// <summary>
        /// Day aggregated SP invoked.
        /// </summary>
        /// <param name="monitoredUsernames">Username of che user whose events we are loading.</param>
        /// <param name="filter">Additional filter.</param>
        /// <param name="authenticationToken">Authentication token of the requestor.</param>
        /// <returns>Mixture of Events with PurgeCount information.</returns>
        [OperationContract]
        [FaultContract( typeof( ClientServiceFault ) )]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        [FaultContract( typeof( System.NotSupportedException ) )]
        DayAggregatedHistoryEvents GetDayAggregatedHistoryEvents( System.Collections.Generic.List<string> monitoredUsernames, EventFilter filter, string authenticationToken );

        /// <summary>
        /// Loads Totals for History Events from the History Events table.
        /// </summary>
        /// <param name="monitoredUsernames">Username of che user whose events we are loading.</param>
        /// <param name="months">Number of months to retrieve.</param>
        /// <param name="authenticationToken">Authentication token of the requestor.</param>
        /// <returns>Mixture of Events with PurgeCount information.</returns>
        [OperationContract]
        [FaultContract( typeof( ClientServiceFault ) )]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        System.Collections.Generic.List<HistoryEventsTotal> GetHistoryEventsTotals( System.Collections.Generic.List<string> monitoredUsernames, byte months, string authenticationToken );

        /// <summary>
        /// Loads Totals for Monitor who are monitoring the users.
        /// </summary>
        /// <param name="monitoredUsernames">Username of che user whose events we are loading.</param>
        /// <param name="authenticationToken">Authentication token of the requestor.</param>
        /// <returns>Mixture of Events with PurgeCount information.</returns>
        [OperationContract]
        [FaultContract( typeof( ClientServiceFault ) )]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        System.Collections.Generic.List<MonitorEventsTotal> GetMonitorEventsTotals( System.Collections.Generic.List<string> monitoredUsernames, string authenticationToken );

        /// <summary>
        /// Loads Totals for Monitor who are monitoring the users.
        /// </summary>
        /// <param name="entityId">Valid entity identifiers.</param>
        /// <param name="authenticationToken">Authentication token of the requestor.</param>
        /// <returns>Mixture of Events with PurgeCount information.</returns>
        [OperationContract]
        [FaultContract( typeof( ClientServiceFault ) )]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        System.Collections.Generic.List<MonitorEventsTotal> GetMonitorEventsTotalsByEntityIds( int[] entityId, string authenticationToken );

        /// <summary>
        /// Loads Totals for Monitor who are monitoring the users.
        /// </summary>
        /// <param name="entityId">Valid entity identifier.</param>
        /// <param name="authenticationToken">Authentication token of the requestor.</param>
        /// <returns>Mixture of Events with PurgeCount information.</returns>
        [OperationContract]
        [FaultContract( typeof( ClientServiceFault ) )]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        System.Collections.Generic.List<MonitorEventsTotal> GetMonitorEventsTotalsByEntityId( int entityId, string authenticationToken );

        /// <summary>
        /// Logs application Error.
        /// </summary>
        /// <param name="error">Information from ESB about the error.</param>
        [OperationContract]
        void LogApplicationError( ApplicationError error );

        /// <summary>
        /// Loads last Error and Warning History Events generated.
        /// </summary>
        /// <param name="monitoredUsernames">Username of che user whose events we are loading.</param>
        /// <param name="filter">Additional filter.</param>
        /// <param name="takeCount">Number of last events to retrieve.</param>
        /// <param name="authenticationToken">Authentication token of the requestor.</param>
        /// <param name="cultureName">Name of the culture.</param>
        /// <returns>Mixture of Events with PurgeCount information.</returns>
        [OperationContract]
        [FaultContract( typeof( ClientServiceFault ) )]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        [FaultContract( typeof( System.NotSupportedException ) )]
        System.Collections.Generic.List<HistoryEvent> GetLastErrorWarningHistoryEvents( System.Collections.Generic.List<string> monitoredUsernames, EventFilter filter, int takeCount, string authenticationToken, string cultureName = null );

        /// <summary>
        /// Loads ErrorWarning stats.
        /// </summary>
        /// <param name="monitoredUsernames">Username of che user whose events we are loading.</param>
        /// <param name="authenticationToken">Authentication token of the requestor.</param>
        /// <returns>Mixture of Events with PurgeCount information.</returns>
        [OperationContract]
        [FaultContract( typeof( ClientServiceFault ) )]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        System.Collections.Generic.List<ErrorWarningHistoryEventStats> GetErrorWarningHistoryEventStats( System.Collections.Generic.List<string> monitoredUsernames, string authenticationToken );

        /// <summary>
        /// Loads all Monitor Events of a particular entity.
        /// </summary>
        /// <param name="entityId">Id of the entity whose events we are retrieving.</param>
        /// <param name="filter">Filter to apply additional filtering on the list.</param>
        /// <param name="authenticationToken">Authentication token of the requestor.</param>
        /// <param name="cultureName">Name of the culture.</param>
        /// <returns>Entity Monitor Events.</returns>
        [OperationContract]
        [FaultContract( typeof( ClientServiceFault ) )]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        MonitorEvents GetMonitorEventsForEntity( int entityId, EventFilter filter, string authenticationToken, string cultureName = null );

        /// <summary>
        /// Loads all Monitor Events of a particular entity.
        /// </summary>
        /// <param name="entityIds">Ids of the entities whose events we are retrieving.</param>
        /// <param name="filter">Filter to apply additional filtering on the list.</param>
        /// <param name="authenticationToken">Authentication token of the requestor.</param>
        /// <param name="cultureName">Name of the culture.</param>
        /// <returns>Entity Monitor Events.</returns>
        [OperationContract]
        [FaultContract( typeof( ClientServiceFault ) )]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        MonitorEvents GetMonitorEventsForEntities( System.Collections.Generic.List<int> entityIds, EventFilter filter, string authenticationToken, string cultureName = null );

        /// <summary>
        /// Loads all Monitor Events of a particular entities that are visible to iCAB.
        /// </summary>
        /// <param name="entityIds">Ids of the entities whose events we are retrieving.</param>
        /// <param name="filter">Filter to apply additional filtering on the list.</param>
        /// <param name="authenticationToken">Authentication token of the requestor.</param>
        /// <param name="cultureName">Name of the culture.</param>
        /// <returns>Entity Monitor Events.</returns>
        [OperationContract]
        [FaultContract( typeof( ClientServiceFault ) )]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        MonitorEvents GetIcabProductsMonitorEventsForEntities( System.Collections.Generic.List<int> entityIds, EventFilter filter, string authenticationToken, string cultureName = null );

        /// <summary>
        /// Gets Monitor events stats for appliance.
        /// </summary>
        /// <param name="request">Request.</param>
        /// <returns>Response.</returns>
        [OperationContract]
        [FaultContract( typeof( ClientServiceFault ) )]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        GetMonitorEventsStatsForApplianceResponse GetMonitorEventsStatsForAppliance( Data.Requests.GetMonitorEventsStatsForApplianceRequest request );

        /// <summary>
        /// Loads all History Events of a particular entity.
        /// </summary>
        /// <param name="entityId">Id of the entity whose events we are retrieving.</param>
        /// <param name="filter">Filter to apply additional filtering on the list.</param>
        /// <param name="authenticationToken">Authentication token of the requestor.</param>
        /// <param name="cultureName">Name of the culture.</param>
        /// <returns>Entity Monitor Events.</returns>
        [OperationContract]
        [FaultContract( typeof( ClientServiceFault ) )]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        HistoryEvents GetHistoryEventsForEntity( int entityId, EventFilter filter, string authenticationToken, string cultureName = null );

        /// <summary>
        /// Loads Huge History Events set of a particular entity.
        /// </summary>
        /// <param name="request">Filter to apply additional filtering on the list.</param>
        /// <returns>History Events of the Huge Entity.</returns>
        [OperationContract]
        [FaultContract( typeof( ClientServiceFault ) )]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        GetHistoryEventsForHugeEntityResponse GetHistoryEventsForHugeEntity( Data.Requests.GetHistoryEventsForHugeEntityRequest request );

        /// <summary>
        /// Single event by the ID.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>The hist event.</returns>
        [OperationContract]
        [FaultContract( typeof( ClientServiceFault ) )]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        GetHistoryEventByIdResponse GetHistoryEventById( Data.Requests.GetHistoryEventByIdRequest request );

        /// <summary>
        /// Loads all history record events of a user. Used by Desktop and Monitor.
        /// </summary>
        /// <param name="entityId">Id of the entity whose records we are retrieving.</param>
        /// <param name="filter">Filter to apply additional filtering on the list.</param>
        /// <param name="backupAccountAuthenticationToken">Authentication token of the sender.</param>
        /// <param name="clientVersion">Version number of the Backup Manager that sends the request.</param>
        /// <param name="cultureName">Name Of The Culture.</param>
        [OperationContract]
        [FaultContract( typeof( ClientServiceFault ) )]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        HistoryEvents GetHistoryEventsForUser( int entityId, EventFilter filter, string backupAccountAuthenticationToken, string clientVersion, string cultureName = null );

        /// <summary>
        /// Returns totals for historty events for a particular entity per day for specified period.
        /// </summary>
        /// <param name="entityId">Entity id.</param>
        /// <param name="days">Num of days to retrieve.</param>
        /// <param name="authenticationToken">Authentication token of the requestor.</param>
        /// <returns>List of daily totals for the passed entity id.</returns>
        [OperationContract]
        [FaultContract( typeof( ClientServiceFault ) )]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        System.Collections.Generic.List<HistoryEventsTotal> GetHistoryEventsTotalsForEntityPerDayAggregated( int entityId, int days, string authenticationToken );

        /// <summary>
        /// Returns totals for historty events for a particular entity per month for specified period.
        /// </summary>
        /// <param name="entityId">Entity id.</param>
        /// <param name="months">Num of months to retrieve.</param>
        /// <param name="authenticationToken">Authentication token of the requestor.</param>
        /// <returns>List of monthly totals for the passed entity id.</returns>
        [OperationContract]
        [FaultContract( typeof( ClientServiceFault ) )]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        System.Collections.Generic.List<HistoryEventsTotal> GetHistoryEventsTotalsForEntityPerMonthAggregated( int entityId, byte months, string authenticationToken );

        /// <summary>
        /// Purges History Events for a particular entity.
        /// </summary>
        /// <param name="request">Purge Events Request parameter.</param>
        /// <returns>Information about the queued request.</returns>
        [OperationContract]
        [FaultContract( typeof( ClientServiceFault ) )]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        PurgeEventsResponse PurgeHistoryEventsForEntity( PurgeEventsRequest request );

        /// <summary>
        /// Returns the number of History events that will be purged if the purge action is invoked,
        /// and the date till which the entries will be impacted.
        /// </summary>
        /// <param name="request">Purge request.</param>
        [OperationContract]
        [FaultContract( typeof( ClientServiceFault ) )]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        ReadyToPurgeEventsResponse GetHistoryEventsReadyToPurge( PurgeEventsRequest request );

        /// <summary>
        /// Purges Monitor Events for a particular entity.
        /// </summary>
        /// <param name="request">Purge Events Request parameter.</param>
        /// <returns>Information about the queued request.</returns>
        [OperationContract]
        [FaultContract( typeof( ClientServiceFault ) )]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        PurgeEventsResponse PurgeMonitorEventsForEntity( PurgeEventsRequest request );

        /// <summary>
        /// Returns the number of Monitor events that will be purged if the purge action is invoked,
        /// </summary>
        /// <param name="request">Purge request.</param>
        [OperationContract]
        [FaultContract( typeof( ClientServiceFault ) )]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        ReadyToPurgeEventsResponse GetMonitorEventsReadyToPurge( PurgeEventsRequest request );

        /// <summary>
        /// Gets account statistics
        /// </summary>
        /// <returns>List of  daily aggregated data</returns>
        [OperationContract]
        [FaultContract( typeof( ClientServiceFault ) )]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        GetAccountStatsResponse GetAccountStats( GetAccountStatsRequest request );

        /// <summary>
        /// Previously known as BackupJobStarted.
        /// </summary>
        /// <param name="request">Device key, authentication token and reason.</param>
        [OperationContract]
        [FaultContract( typeof( ClientServiceFault ) )]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        void MuteDevice( Data.Requests.MuteDeviceRequest request );

        /// <summary>
        /// Previously known as BackupJobEnded.
        /// </summary>
        /// <param name="request">Device key, authentication token.</param>
        [OperationContract]
        [FaultContract( typeof( ClientServiceFault ) )]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        void UnmuteDevice( Data.Requests.UnmuteDeviceRequest request );

        /// <summary>
        /// Returns muted monitoring devices for account ids passed in.
        /// </summary>
        /// <param name="request">Request.</param>
        /// <returns>List of muted devices. Empty list if none.</returns>
        [OperationContract]
        [FaultContract( typeof( ClientServiceFault ) )]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        Data.Requests.GetMonitoringDevicesForEntitiesResponse GetMonitoringDevicesForEntities( Data.Requests.GetMonitoringDevicesForEntitiesRequest request );

        /// <summary>
        /// Returns monitoring devices by the passed-in device key.
        /// </summary>
        [OperationContract]
        [FaultContract( typeof( ClientServiceFault ) )]
        [FaultContract( typeof( InvalidAuthenticationTokenFault ) )]
        Responses.GetMonitoringDevicesByKeysResponse GetMonitoringDevicesByKeys( Data.Requests.GetMonitoringDevicesByKeysRequest request );
    }
}

// Stand-in for the vendor's e-mail relay (IEmailUtilities, /rdss/protect/utilities.asmx), its string
// protection service (IUserService, /UMS/UserService/UserService.asmx) and central management
// (ICentralManagementService, /CM/CentralManagementService/CentralManagementService.svc): messages and
// events are recorded in the stand-in's store. Operations the client does not call are not supported.
using System;
using System.ServiceModel;
using VALSAFEN.Contracts.CentralManagement.DataContracts;
using VALSAFEN.Contracts.CentralManagement.ServiceContracts;
using VALSAFEN.Contracts.Pelnotia.EmailRelay;
using VALSAFEN.Contracts.Pelnotia.UMS.UserService;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Stubs.ServerStandIn
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class UserServiceStandIn : IUserService
    {
        private readonly StandIn _host;

        public UserServiceStandIn(StandIn host)
        {
            _host = host;
        }

        /// <summary>
        /// The stand-in's own AES key (kept in its store) protects the password the client keeps.
        /// </summary>
        public string EncryptString(string SourceString)
        {
            return _host.Encrypt(SourceString);
        }

        public string DecryptString(string SourceString)
        {
            return _host.Decrypt(SourceString);
        }


    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class EmailRelayStandIn : IEmailUtilities
    {
        private readonly StandIn _host;

        public EmailRelayStandIn(StandIn host)
        {
            _host = host;
        }

        public bool sendEmail2(string strTOAddress, string strFromAddress, string strSubject, string strBody, bool blnIsHtmlFormat, out string argStrErrorMessage)
        {
            _host.Store.Record("Email", strTOAddress, strFromAddress + "\n" + strSubject + "\n" + strBody);
            argStrErrorMessage = string.Empty;
            return true;
        }

        public SendBackupReportResult SendBackupReport(SendBackupReportRequest request)
        {
            if (_host.Store.SignIn(request.UserName, null, request.AuthenticationToken) == null)
                return new SendBackupReportResult { Result = new MethodResult { Result = (int)ResultCode.InvalidToken } };
            _host.Store.Record("Email", request.To, request.From + "\n" + request.Subject + "\n" + request.Body);
            return new SendBackupReportResult { Result = new MethodResult { Result = (int)ResultCode.Success } };
        }

        public bool sendEmail2ForBackupServers(string strTOAddress, string strFromAddress, string strSubject, string strBody, bool blnIsHtmlFormat, out string argStrErrorMessage) { throw new NotSupportedException(); }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class CentralManagementStandIn : ICentralManagementService
    {
        private readonly StandIn _host;

        public CentralManagementStandIn(StandIn host)
        {
            _host = host;
        }

        /// <summary>
        /// No settings are pushed from central management.
        /// </summary>
        public Settings GetSettings(string systemName, string accountUsername, string authenticationToken)
        {
            return new Settings();
        }

        public void LogEvent(Event @event, string authenticationToken, AccountType? authenticationTokenType)
        {
            _host.Store.Record("Event", null, @event == null ? null : @event.GetType().Name + " " + authenticationToken);
        }

        /// <summary>
        /// Kept as a record of the account: the event type, then the product, target version and summary.
        /// </summary>
        public void LogClientUpdateEvent(IncomingClientUpdateEvent clientUpdateEvent, string authenticationToken, AccountType? authenticationTokenType)
        {
            _host.Store.Record("ClientUpdateEvent", clientUpdateEvent.AccountName, string.Join(" ", clientUpdateEvent.ClientUpdateEventType,
                clientUpdateEvent.ProductName, clientUpdateEvent.TargetVersion, clientUpdateEvent.Summary));
        }

        /// <summary>
        /// Kept as a record of the account: the event type, the system and the summary.
        /// </summary>
        public void LogMigrationSnapshotEvent(IncomingMigrationSnapshotEvent migrationSnapshotEvent, string authenticationToken, AccountType? authenticationTokenType)
        {
            _host.Store.Record("MigrationSnapshotEvent", migrationSnapshotEvent.AccountName, string.Join(" ", migrationSnapshotEvent.MigrationSnapshotEventType,
                migrationSnapshotEvent.SystemName, migrationSnapshotEvent.Summary));
        }

        public void RemoveMonitorEvents(RemoveMonitorEventFilter filter, string authenticationToken, AccountType? tokenAccountType)
        {
            _host.Store.Record("RemoveMonitorEvents", null, authenticationToken);
        }

        public global::VALSAFEN.Contracts.CentralManagement.DataContracts.Settings GetSettingsForAppUser(string authenticationToken) { throw new NotSupportedException(); }
        public void LogRecoveryEventSync(global::VALSAFEN.Contracts.CentralManagement.DataContracts.IncomingRecoveryEvent rcoveryEvent, string authenticationToken, global::VALSAFEN.Contracts.CentralManagement.DataContracts.AccountType? authenticationTokenType) { throw new NotSupportedException(); }
        public global::System.Threading.Tasks.Task LogRecoveryEventAsync(global::VALSAFEN.Contracts.CentralManagement.DataContracts.IncomingRecoveryEvent rcoveryEvent, string authenticationToken, global::VALSAFEN.Contracts.CentralManagement.DataContracts.AccountType? authenticationTokenType) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.CentralManagement.DataContracts.HistoryRecoveryEvents GetHistoryRecoveryEventsForEntity(int entityId, global::VALSAFEN.Contracts.CentralManagement.DataContracts.HistoryRecoveryEventFilter filter, string authenticationToken, string cultureName) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.CentralManagement.DataContracts.MonitorEvents GetMonitorEvents(global::System.Collections.Generic.List<string> monitoredUsernames, global::VALSAFEN.Contracts.CentralManagement.DataContracts.EventFilter filter, string authenticationToken, string cultureName) { throw new NotSupportedException(); }
        public global::System.Collections.Generic.List<global::VALSAFEN.Contracts.CentralManagement.DataContracts.MonitorEvent> GetMonitorEventsForReport(global::System.Collections.Generic.List<string> monitoredUsernames, string authenticationToken) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.CentralManagement.DataContracts.HistoryEvents GetHistoryEvents(global::System.Collections.Generic.List<string> monitoredUsernames, global::VALSAFEN.Contracts.CentralManagement.DataContracts.EventFilter filter, string authenticationToken, string cultureName) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.CentralManagement.DataContracts.DayAggregatedHistoryEvents GetDayAggregatedHistoryEvents(global::System.Collections.Generic.List<string> monitoredUsernames, global::VALSAFEN.Contracts.CentralManagement.DataContracts.EventFilter filter, string authenticationToken) { throw new NotSupportedException(); }
        public global::System.Collections.Generic.List<global::VALSAFEN.Contracts.CentralManagement.DataContracts.HistoryEventsTotal> GetHistoryEventsTotals(global::System.Collections.Generic.List<string> monitoredUsernames, byte months, string authenticationToken) { throw new NotSupportedException(); }
        public global::System.Collections.Generic.List<global::VALSAFEN.Contracts.CentralManagement.DataContracts.MonitorEventsTotal> GetMonitorEventsTotals(global::System.Collections.Generic.List<string> monitoredUsernames, string authenticationToken) { throw new NotSupportedException(); }
        public global::System.Collections.Generic.List<global::VALSAFEN.Contracts.CentralManagement.DataContracts.MonitorEventsTotal> GetMonitorEventsTotalsByEntityIds(int[] entityId, string authenticationToken) { throw new NotSupportedException(); }
        public global::System.Collections.Generic.List<global::VALSAFEN.Contracts.CentralManagement.DataContracts.MonitorEventsTotal> GetMonitorEventsTotalsByEntityId(int entityId, string authenticationToken) { throw new NotSupportedException(); }
        public void LogApplicationError(global::VALSAFEN.Contracts.CentralManagement.DataContracts.ApplicationError error) { throw new NotSupportedException(); }
        public global::System.Collections.Generic.List<global::VALSAFEN.Contracts.CentralManagement.DataContracts.HistoryEvent> GetLastErrorWarningHistoryEvents(global::System.Collections.Generic.List<string> monitoredUsernames, global::VALSAFEN.Contracts.CentralManagement.DataContracts.EventFilter filter, int takeCount, string authenticationToken, string cultureName) { throw new NotSupportedException(); }
        public global::System.Collections.Generic.List<global::VALSAFEN.Contracts.CentralManagement.DataContracts.ErrorWarningHistoryEventStats> GetErrorWarningHistoryEventStats(global::System.Collections.Generic.List<string> monitoredUsernames, string authenticationToken) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.CentralManagement.DataContracts.MonitorEvents GetMonitorEventsForEntity(int entityId, global::VALSAFEN.Contracts.CentralManagement.DataContracts.EventFilter filter, string authenticationToken, string cultureName) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.CentralManagement.DataContracts.MonitorEvents GetMonitorEventsForEntities(global::System.Collections.Generic.List<int> entityIds, global::VALSAFEN.Contracts.CentralManagement.DataContracts.EventFilter filter, string authenticationToken, string cultureName) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.CentralManagement.DataContracts.MonitorEvents GetIcabProductsMonitorEventsForEntities(global::System.Collections.Generic.List<int> entityIds, global::VALSAFEN.Contracts.CentralManagement.DataContracts.EventFilter filter, string authenticationToken, string cultureName) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.CentralManagement.Data.Responses.GetMonitorEventsStatsForApplianceResponse GetMonitorEventsStatsForAppliance(global::VALSAFEN.Contracts.CentralManagement.Data.Requests.GetMonitorEventsStatsForApplianceRequest request) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.CentralManagement.DataContracts.HistoryEvents GetHistoryEventsForEntity(int entityId, global::VALSAFEN.Contracts.CentralManagement.DataContracts.EventFilter filter, string authenticationToken, string cultureName) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.CentralManagement.Data.Responses.GetHistoryEventsForHugeEntityResponse GetHistoryEventsForHugeEntity(global::VALSAFEN.Contracts.CentralManagement.Data.Requests.GetHistoryEventsForHugeEntityRequest request) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.CentralManagement.Data.Responses.GetHistoryEventByIdResponse GetHistoryEventById(global::VALSAFEN.Contracts.CentralManagement.Data.Requests.GetHistoryEventByIdRequest request) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.CentralManagement.DataContracts.HistoryEvents GetHistoryEventsForUser(int entityId, global::VALSAFEN.Contracts.CentralManagement.DataContracts.EventFilter filter, string backupAccountAuthenticationToken, string clientVersion, string cultureName) { throw new NotSupportedException(); }
        public global::System.Collections.Generic.List<global::VALSAFEN.Contracts.CentralManagement.DataContracts.HistoryEventsTotal> GetHistoryEventsTotalsForEntityPerDayAggregated(int entityId, int days, string authenticationToken) { throw new NotSupportedException(); }
        public global::System.Collections.Generic.List<global::VALSAFEN.Contracts.CentralManagement.DataContracts.HistoryEventsTotal> GetHistoryEventsTotalsForEntityPerMonthAggregated(int entityId, byte months, string authenticationToken) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.CentralManagement.DataContracts.PurgeEventsResponse PurgeHistoryEventsForEntity(global::VALSAFEN.Contracts.CentralManagement.DataContracts.PurgeEventsRequest request) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.CentralManagement.DataContracts.ReadyToPurgeEventsResponse GetHistoryEventsReadyToPurge(global::VALSAFEN.Contracts.CentralManagement.DataContracts.PurgeEventsRequest request) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.CentralManagement.DataContracts.PurgeEventsResponse PurgeMonitorEventsForEntity(global::VALSAFEN.Contracts.CentralManagement.DataContracts.PurgeEventsRequest request) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.CentralManagement.DataContracts.ReadyToPurgeEventsResponse GetMonitorEventsReadyToPurge(global::VALSAFEN.Contracts.CentralManagement.DataContracts.PurgeEventsRequest request) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.CentralManagement.DataContracts.GetAccountStatsResponse GetAccountStats(global::VALSAFEN.Contracts.CentralManagement.DataContracts.GetAccountStatsRequest request) { throw new NotSupportedException(); }
        public void MuteDevice(global::VALSAFEN.Contracts.CentralManagement.Data.Requests.MuteDeviceRequest request) { throw new NotSupportedException(); }
        public void UnmuteDevice(global::VALSAFEN.Contracts.CentralManagement.Data.Requests.UnmuteDeviceRequest request) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.CentralManagement.Data.Requests.GetMonitoringDevicesForEntitiesResponse GetMonitoringDevicesForEntities(global::VALSAFEN.Contracts.CentralManagement.Data.Requests.GetMonitoringDevicesForEntitiesRequest request) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.CentralManagement.Responses.GetMonitoringDevicesByKeysResponse GetMonitoringDevicesByKeys(global::VALSAFEN.Contracts.CentralManagement.Data.Requests.GetMonitoringDevicesByKeysRequest request) { throw new NotSupportedException(); }
    }
}

/*
 * Declares the duplex WCF service contract a client uses to sign in, subscribe to callbacks,
 * start, cancel and query jobs, manage online backup settings and schedules, and read or change
 * application settings. Each operation takes one request data contract and returns a response
 * contract, a job session contract, or nothing. The service reports errors as typed SOAP faults
 * listed on each operation, and every operation except SignIn and ScanNtfsVolume declares
 * NotSignedIn. Calls back to the client go through INorvolorSdkCallback on the same session.
 */
using System.ServiceModel;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Recovery;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup.Scheduling;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;
using VALSAFEN.SDK.Contracts.DataContracts.Responses;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.ScanNtfs;
using VALSAFEN.SDK.Contracts.Faults;

namespace VALSAFEN.SDK.Contracts
{
    /// <summary>
    /// CallbackContract makes this a duplex contract, so it needs a binding that can carry calls
    /// back to the client. SessionMode.Required makes WCF reject bindings without sessions, which
    /// ties every call from one client proxy to one service session. The Namespace value sets the
    /// XML namespace of the SOAP messages and metadata, so clients built against it no longer match
    /// if it changes.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(INorvolorSdkCallback), SessionMode = SessionMode.Required, Namespace = "http://www.norvolor.example/")]
    public interface INorvolorSdk
    {
        /// <summary>
        /// Unlike most operations, SignIn does not list NotSignedIn. Besides MethodCallFailed it
        /// declares InvalidUsernameOrPassword and AccountNotActive, so a client can tell rejected
        /// credentials from an inactive account by the type of the fault detail.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof (InvalidUsernameOrPassword))]
        [FaultContract(typeof(AccountNotActive))]
        [FaultContract(typeof(MethodCallFailed))]
        SignInResponse SignIn(SignInRequest request);

        [OperationContract]
        [FaultContract(typeof (NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        SignOutResponse SignOut(SignOutRequest request);

        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        GetAccountInfoResponse GetAccountInfo(GetAccountInfoRequest request);

        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        SubscribeCallbackResponse SubscribeCallback(SubscribeCallbackRequest request);

        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        UnsubscribeCallbackResponse UnsubscribeCallback(UnsubscribeCallbackRequest request);

        /// <summary>
        /// Like ScanNtfsVolume, the RunRecoveryJob, RunRefreshRecoveryInfoJob and
        /// RunOnlineBackupJob operations return a job session contract directly instead of a
        /// response wrapper, so the caller gets the session data as the result of the call. Most
        /// other operations wrap their results in a Response type.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        RecoveryJobSessionContract RunRecoveryJob(RunRecoveryJobRequest request);

        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        RefreshRecoveryInfoJobSessionContract RunRefreshRecoveryInfoJob(RunRefreshRecoveryInfoJobRequest request);

        /// <summary>
        /// CancelJob takes a general job request, while online backup has its own
        /// CancelOnlineBackup, PauseOnlineBackup and ResumeOnlineBackup operations below.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        CancelJobResponse CancelJob(CancelJobRequest request);

        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        GetJobSessionResponse GetJobSession(GetJobSessionRequest request);

        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        GetJobSessionsResponse GetJobSessions(GetJobSessionsRequest request);

        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        GetRecoveryItemsResponse GetRecoveryItems(GetRecoveryItemsRequest request);

        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        SetOnlineBackupSettingsResponse SetOnlineBackupSettings(SetOnlineBackupSettingsRequest request);

        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        GetOnlineBackupSettingsResponse GetOnlineBackupSettings(GetOnlineBackupSettingsRequest request);

        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        RemoveOnlineBackupSettingsResponse RemoveOnlineBackupSettings(RemoveOnlineBackupSettingsRequest request);

        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        OnlineBackupJobSessionContract RunOnlineBackupJob(RunOnlineBackupJobRequest request);

        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        CancelOnlineBackupResponse CancelOnlineBackup(CancelOnlineBackupRequest request);

        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        PauseOnlineBackupResponse PauseOnlineBackup(PauseOnlineBackupRequest request);

        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        ResumeOnlineBackupResponse ResumeOnlineBackup(ResumeOnlineBackupRequest request);

        /// <summary>
        /// ScanNtfsVolume declares only MethodCallFailed and no NotSignedIn. A client written
        /// against this contract therefore has no typed sign-in fault to catch on this operation.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(MethodCallFailed))]
        ScanNtfsVolumeJobSessionContract ScanNtfsVolume(ScanNtfsVolumeJobRequest request);

        /// <summary>
        /// UpdateServerAuthToken returns void but is not one-way, so the client still waits for the
        /// service to finish and can receive a fault. It declares NotSignedIn but not
        /// MethodCallFailed, so MethodCallFailed is not part of the published fault list for this
        /// operation.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        void UpdateServerAuthToken(UpdateServerAuthTokenRequest request);

        #region BackupScheduling

        /// <summary>
        /// Each Schedule operation adds InvalidContractData to the usual faults and returns a
        /// ScheduleResponse. Each of the six has a matching Unschedule operation below with its own
        /// request type.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        [FaultContract(typeof(InvalidContractData))]
        ScheduleResponse ScheduleOnlineBackup(ScheduleOnlineBackupRequest request);

        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        [FaultContract(typeof(InvalidContractData))]
        ScheduleResponse ScheduleImageStreamBackup(ScheduleImageStreamBackupRequest request);

        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        [FaultContract(typeof(InvalidContractData))]
        ScheduleResponse ScheduleBackupPolicy(ScheduleBackupPolicyRequest request);

        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        [FaultContract(typeof(InvalidContractData))]
        ScheduleResponse ScheduleExchangeBackup(ScheduleExchangeBackupRequest request);

        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        [FaultContract(typeof(InvalidContractData))]
        ScheduleResponse ScheduleMSSqlBackup(ScheduleMSSqlBackupRequest request);

        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        [FaultContract(typeof(InvalidContractData))]
        ScheduleResponse ScheduleBaremetalBackup(ScheduleBaremetalBackupRequest request);

        /// <summary>
        /// The Unschedule operations return void but are not one-way, so the caller blocks until
        /// the service finishes and any declared fault is raised to it. Returning without a fault
        /// is the only sign of success.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        [FaultContract(typeof(InvalidContractData))]
        void UnscheduleOnlineBackup(UnscheduleOnlineBackupRequest request);

        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        [FaultContract(typeof(InvalidContractData))]
        void UnscheduleImageStreamBackup(UnscheduleImageStreamBackupRequest request);

        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        [FaultContract(typeof(InvalidContractData))]
        void UnscheduleBackupPolicy(UnscheduleBackupPolicyRequest request);

        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        [FaultContract(typeof(InvalidContractData))]
        void UnscheduleExchangeBackup(UnscheduleExchangeBackupRequest request);

        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        [FaultContract(typeof(InvalidContractData))]
        void UnscheduleMSSqlBackup(UnscheduleMSSqlBackupRequest request);

        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        [FaultContract(typeof(InvalidContractData))]
        void UnscheduleBaremetalBackup(UnscheduleBaremetalBackupRequest request);

        /// <summary>
        /// RunLiveProtect and StopLiveProtect, like ScheduleUpdateNotifier, return void and declare
        /// the same three faults. Success is therefore also shown only by returning without a
        /// fault.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        [FaultContract(typeof(InvalidContractData))]
        void RunLiveProtect(RunLiveProtectRequest request);

        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        [FaultContract(typeof(InvalidContractData))]
        void StopLiveProtect(StopLiveProtectRequest request);

        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        [FaultContract(typeof(InvalidContractData))]
        void ScheduleUpdateNotifier(ScheduleUpdateNotifierRequest request);

        /// <summary>
        /// LoadOnlineBackupSchedule uses the same ScheduleLoadRequest type as the Exchange, MSSql
        /// and Baremetal loaders. The request alone does not say which schedule is read: the
        /// operation called selects it. Image stream and backup policy schedules have their own
        /// request types.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        [FaultContract(typeof(InvalidContractData))]
        ScheduleLoadResponse LoadOnlineBackupSchedule(ScheduleLoadRequest request);

        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        [FaultContract(typeof(InvalidContractData))]
        ScheduleLoadResponse LoadImageStreamBackupSchedule(ScheduleImageStreamBackupLoadRequest request);

        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        [FaultContract(typeof(InvalidContractData))]
        ScheduleLoadResponse LoadBackupPolicySchedule(ScheduleBackupPolicyLoadRequest request);

        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        [FaultContract(typeof(InvalidContractData))]
        SchedulesLoadResponse LoadAllSchedules(SchedulesLoadRequest request);

        /// <summary>
        /// These three loaders return ScheduleFullAndIncrementalLoadResponse instead of
        /// ScheduleLoadResponse. A client reading Exchange, MSSql or Baremetal schedules must
        /// handle a different response type than it does for online backup schedules.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        [FaultContract(typeof(InvalidContractData))]
        ScheduleFullAndIncrementalLoadResponse LoadExchangeBackupSchedule(ScheduleLoadRequest request);

        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        [FaultContract(typeof(InvalidContractData))]
        ScheduleFullAndIncrementalLoadResponse LoadMSSqlBackupSchedule(ScheduleLoadRequest request);

        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        [FaultContract(typeof(InvalidContractData))]
        ScheduleFullAndIncrementalLoadResponse LoadBaremetalBackupSchedule(ScheduleLoadRequest request);

        /// <summary>
        /// IsMSExchangePresent and IsMSSqlPresent return a BooleanResponse wrapper rather than a
        /// plain bool, unlike the bool-returning queries in INorvolorSdkCallback.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        [FaultContract(typeof(InvalidContractData))]
        BooleanResponse IsMSExchangePresent(IsMSExchangePresentRequest request);

        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        [FaultContract(typeof(InvalidContractData))]
        BooleanResponse IsMSSqlPresent(IsMSSqlPresentRequest request);

        #endregion

        #region

        /// <summary>
        /// SetInternetSettings and SetSdkSettings are the only operations that declare
        /// ServiceIsBusy. Callers of these two must handle a busy rejection in addition to the
        /// usual faults.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        [FaultContract(typeof(InvalidContractData))]
        [FaultContract(typeof(ServiceIsBusy))]
        void SetInternetSettings(SetInternetSettingsRequest request);

        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        [FaultContract(typeof(InvalidContractData))]
        [FaultContract(typeof(ServiceIsBusy))]
        void SetSdkSettings(SetSdkSettingsRequest request);

        /// <summary>
        /// GetApplicationSettings and GetNextRunTime sit in the same region and declare
        /// InvalidContractData but not ServiceIsBusy.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        [FaultContract(typeof(InvalidContractData))]
        GetApplicationSettingsResponse GetApplicationSettings(GetApplicationSettingsRequest request);

        [OperationContract]
        [FaultContract(typeof(NotSignedIn))]
        [FaultContract(typeof(MethodCallFailed))]
        [FaultContract(typeof(InvalidContractData))]
        GetNextRunTimeResponse GetNextRunTime(GetNextRunTimeRequest request);

        #endregion
    }
}

/*
 * Client contract that joins the SDK call and listener interfaces with a connection that Connect
 * opens, Disconnect closes and IsConnected reports. The pipe events signal connection changes, and
 * the job events push job sessions and their events to subscribers.
 */
using System;
using System.Diagnostics;
using VALSAFEN.SDK.Contracts;
using VALSAFEN.SDK.Contracts.DataContracts;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using VALSAFEN.SDK.Contracts.DataContracts.Responses;

namespace VALSAFEN.SDK
{
    public interface INorvolorClient : INorvolorSdk, INorvolorSdkListener
    {
        bool IsConnected { get; }
        TraceListener Tracer { get; set; }
        event EventHandler PipeConnectionEstablished;
        event EventHandler PipeConnectionLost;
        event Action<JobSessionContract> JobStarted;
        event Action<JobSessionContract> JobProgress;
        event Action<JobEventsContract> JobEvents;
        event Action<JobSessionContract> JobCompleted;
        event Action<ServerAuthTokenExpiredContract> ServerAuthTokenExpired;
        /// <summary>
        /// These Func events ask the subscriber for an answer, and with several handlers only the
        /// last result is returned.
        /// </summary>
        event Func<string, bool> IsBackupAllowed;
        event Func<string, IsFileInfectedResponse> IsFileInfected;
        event Func<bool> IsScanForInfectionEnabled;
        void Connect();
        void Disconnect();
    }
}

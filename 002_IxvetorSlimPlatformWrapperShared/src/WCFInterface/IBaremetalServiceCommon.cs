using System;
using System.Diagnostics;
using System.ServiceModel;
using Ixvetor.SlimPlatform.Wrapper.Shared.Commands;
using Ixvetor.SlimPlatform.Wrapper.Shared.Events;


namespace Ixvetor.SlimPlatform.Wrapper.Shared.WCFInterface
{
    /// <summary>
    /// Sessions are required because the duplex callback channel is tied to the client's session.
    /// All three contracts share one namespace, which is part of the message names, so changing it
    /// breaks existing clients.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required,
        Namespace = "http://www.backupvendor.example/",
        CallbackContract = typeof(IBaremetalServiceCallback))]
    public interface IBaremetalServiceCommon : IDisposable
    {
        [OperationContract]
        void Stop();
        [OperationContract]
        SubscribeCallbackResponse SubscribeCallback(SubscribeCallbackRequest request);

    }

    [ServiceContract(SessionMode = SessionMode.Required,
        Namespace = "http://www.backupvendor.example/",
        CallbackContract = typeof(IBaremetalServiceCallback))]
    public interface IBaremetalServiceRestore : IBaremetalServiceCommon, IDisposable
    {
        [OperationContract]
        void StartRestore(JalleroCommandRestore jalleroCommandRestore);
    }

    [ServiceContract(SessionMode = SessionMode.Required, Namespace = "http://www.backupvendor.example/",
        CallbackContract = typeof(IBaremetalServiceCallback))]
    public interface IBaremetalServiceBackup : IBaremetalServiceCommon, IDisposable
    {
        [OperationContract]
        void StartBackup(JalleroCommandBackup jalleroCommandBackup);
    }

    [ServiceContract]
    public interface IBaremetalServiceCallback
    {
        /// <summary>
        /// One-way: the service sends without waiting for a reply, so no return value or fault
        /// comes back from the client.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void JobStarted(CommonEventArgs startedArgs);
        [OperationContract(IsOneWay = true)]
        void JobProgress(ProgressEventArgs progressArgs);
        [OperationContract(IsOneWay = true)]
        void JobCompleted(CompleteEventArgs completedArgs);
        [OperationContract(IsOneWay = true)]
        void JobEvents(MessageEventArgs eventsArgs);
        [OperationContract(IsOneWay = true)]
        void JobError(ErrorEventArgs errorArgs);

        [OperationContract(IsOneWay = true)]
        void KeepAlive();
    }

    public static class URLs
    {
        /// <summary>
        /// net.pipe endpoints are reachable only from the local machine. Backup and restore listen
        /// on separate addresses.
        /// </summary>
        public const string BaremetalBackupUrl = "net.pipe://localhost/ObraLioOnlineBackupService/BaremetalServiceBackup/";
        public const string BaremetalRestoreUrl = "net.pipe://localhost/ObraLioOnlineBackupService/BaremetalServiceRestore/";
    }

    public interface IBaremetalClientCommon : IBaremetalServiceCommon, IDisposable
    {
        bool IsConnected { get; }
        TraceListener Tracer { get; set; }

        event EventHandler PipeConnectionEstablished;
        event EventHandler PipeConnectionLost;

        void Connect();
        void Disconnect();
    }
}

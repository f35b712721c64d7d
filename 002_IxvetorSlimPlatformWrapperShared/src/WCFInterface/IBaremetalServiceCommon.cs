using System;
using System.Configuration;
using System.Diagnostics;
using System.ServiceModel;
using Ixvetor.SlimPlatform.Wrapper.Shared.Commands;
using Ixvetor.SlimPlatform.Wrapper.Shared.Events;


namespace Ixvetor.SlimPlatform.Wrapper.Shared.WCFInterface
{
    /// <summary>
    /// Sessions are required because the duplex callback channel is tied to the client's session.
    /// All three contracts share one namespace, which is part of the message names, so changing it
    /// breaks existing clients. The contracts do not inherit IDisposable: Mono's contract reader
    /// recurses without end on a contract that does (the client interface below still is one).
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required,
        Namespace = "http://www.backupvendor.example/",
        CallbackContract = typeof(IBaremetalServiceCallback))]
    public interface IBaremetalServiceCommon
    {
        [OperationContract]
        void Stop();
        [OperationContract]
        SubscribeCallbackResponse SubscribeCallback(SubscribeCallbackRequest request);

    }

    [ServiceContract(SessionMode = SessionMode.Required,
        Namespace = "http://www.backupvendor.example/",
        CallbackContract = typeof(IBaremetalServiceCallback))]
    public interface IBaremetalServiceRestore : IBaremetalServiceCommon
    {
        [OperationContract]
        void StartRestore(JalleroCommandRestore jalleroCommandRestore);
    }

    [ServiceContract(SessionMode = SessionMode.Required, Namespace = "http://www.backupvendor.example/",
        CallbackContract = typeof(IBaremetalServiceCallback))]
    public interface IBaremetalServiceBackup : IBaremetalServiceCommon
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
        /// on separate addresses. The settings of the same names can point them elsewhere (net.tcp on
        /// 127.0.0.1, one port each, where named pipes do not work).
        /// </summary>
        public static string BaremetalBackupUrl { get; set; } = ConfigurationManager.AppSettings["BaremetalBackupUrl"] ?? "net.pipe://localhost/ObraLioOnlineBackupService/BaremetalServiceBackup/";
        public static string BaremetalRestoreUrl { get; set; } = ConfigurationManager.AppSettings["BaremetalRestoreUrl"] ?? "net.pipe://localhost/ObraLioOnlineBackupService/BaremetalServiceRestore/";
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

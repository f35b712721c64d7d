/*
 * Maps each web service contract type to its URL, timeout and SOAP version, and builds service
 * instances from that table. The constructor binds the Infiniscale services unconditionally. The
 * central management, email relay and backup groups are bound only when their server name is
 * non-empty, and UploadUrl is derived from the upload server. Init<T> looks up the contract type
 * and hands its parameters to the virtual CreateWebService. Url<T> returns the bound address, and
 * RemoteServer passes it to its executor. The update and success-marking members do nothing here
 * and are virtual hooks for subclasses.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using VALSAFEN.Contracts.BackupServer.FMS.BackupDataService;
using VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService;
using VALSAFEN.Contracts.BackupServer.FMS.ProtectService;
using VALSAFEN.Contracts.BackupServer.RDSS;
using VALSAFEN.Contracts.CentralManagement.ServiceContracts;
using VALSAFEN.Contracts.Pelnotia.ClientMessaging;
using VALSAFEN.Contracts.Pelnotia.EmailRelay;
using VALSAFEN.Contracts.Pelnotia.UMS.UserService;
using VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService;
using VALSAFEN.Contracts.Pelnotia.WebAPI.PartnerSpecific.VellaDor.ServiceContracts;
using VALSAFEN.Contracts.Shared;
using Operations.Logger;
using VALSAFEN.SharedContext.Logging;
using Guard = System.Guard;
using IEmailUtilities = VALSAFEN.Contracts.Pelnotia.EmailRelay.IEmailUtilities;

namespace VALSAFEN.Client.Core.Web
{
    /// <summary>
    ///     Allows to create web services by the web service type.
    ///     Depending on the 'master addresses' or configuration parameters supplied
    ///     creates specific web service instance configured and ready to be used.
    /// </summary>
    public class WebBinding : Logged, IWebBinding
    {
        /// <summary>
        /// Immutable endpoint settings for one contract. The URL must be non-empty and the timeout
        /// must pass the AgainstLessZerro guard, so a bad Bind call fails at construction.
        /// </summary>
        protected class WebParams
        {
            public WebParams(string url, int timeoutSec, MessageVersion messageVersion)
            {
                Url = Guard.AgainstNullOrEmpty(url, nameof(url));
                TimeoutSec = Guard.AgainstLessZerro(timeoutSec, nameof(timeoutSec));
                MessageVersion = messageVersion;
            }

            public string Url { get; private set; }
            public int TimeoutSec { get; private set; }
            public MessageVersion MessageVersion { get; private set; }
        }

        static WebBinding()
        {
            // Runs once per process, before any instance is created. It turns off the HTTP
            // "Expect: 100-continue" handshake for all ServicePointManager connections, so request
            // bodies are sent without waiting for an interim response.
            System.Net.ServicePointManager.Expect100Continue = false;
        }

        private WebBinding() { }

        /// <summary>
        /// Uses fixed QA hosts for every server, so all optional service groups and the upload URL
        /// get bound.
        /// </summary>
        public static WebBinding QA(bool uploadViaSsl = false)
        {
            return
                new WebBinding(@"https://secure-qa.vendor.example",
                               @"qa.vendor.example",
                               @"qa.vendor.example",
                               @"https://cm-qa.vendor.example",
                               @"https://emailrelay-qa.vendor.example",
                               uploadViaSsl);
        }

        /// <summary>
        /// Backup and upload servers default to null, which leaves the backup services unbound and
        /// UploadUrl empty until a caller supplies them.
        /// </summary>
        public static WebBinding Live(string backupServer = null, string uploadServer = null, bool uploadViaSsl = false)
        {
            return
                new WebBinding(@"https://secure.vendor.example",
                               backupServer,
                               uploadServer,
                               @"https://cm.vendor.example",
                               @"https://emailrelay.vendor.example",
                               uploadViaSsl);
        }

        /// <summary>
        /// The Infiniscale, central management and email server names are used as URL prefixes as
        /// given, so they must include the scheme. The backup server is used as a bare host with
        /// https prepended.
        /// </summary>
        public WebBinding(
            string infiniscaleServerName,
            string backupServer,
            string uploadServer,
            string centralManagementServer,
            string emailServer,
            bool uploadViaSsl)
        {
            // A value starting with "http" in any case is parsed as a URI and reduced to its host.
            // A full URL and a bare host therefore produce the same binding, and an unparsable URL
            // throws from the Uri constructor.
            if (!string.IsNullOrEmpty(backupServer) && backupServer.StartsWith("http", StringComparison.OrdinalIgnoreCase)) {
                backupServer = new Uri(backupServer).Host;
            }

            if (!string.IsNullOrEmpty(uploadServer) && uploadServer.StartsWith("http", StringComparison.OrdinalIgnoreCase)) {
                uploadServer = new Uri(uploadServer).Host;
            }

            // Only this server is mandatory; the guard throws on null or empty before any binding
            // is added.
            InfiniscaleServerName = Guard.AgainstNullOrEmpty(infiniscaleServerName, nameof(infiniscaleServerName));
            _backupServerName = backupServer;
            _uploadServerName = uploadServer;
            CentralManagementServerName = centralManagementServer;
            EmailRelayServerName = emailServer;

            if (Log.IsInfoEnabled) {
                Log.Info(
                    $"\r\nInit: \r\ninfiniscale=[{InfiniscaleServerName}]\r\nbackup=[{_backupServerName ?? "NULL"}]\r\nupload=[{_uploadServerName ?? "NULL"}]\r\ncm=[{CentralManagementServerName ?? "NULL"}]\r\nuploadSSL=[{uploadViaSsl}]");
            }

            Bind<IClientService>($"{InfiniscaleServerName}/WebAPI/ClientService/ClientService.asmx",
                                 ShortTimeoutSec,
                                 MessageVersion.Soap12);
            Bind<IUserService>($"{InfiniscaleServerName}/UMS/UserService/UserService.asmx",
                               ShortTimeoutSec,
                               MessageVersion.Soap11);
            Bind<IClientMessagingService>($"{InfiniscaleServerName}/WebApi/ClientMessagingService/ClientMessagingService.svc",
                                          ShortTimeoutSec,
                                          MessageVersion.Soap11);
            Bind<IVellaDorClientService>(
                $"{InfiniscaleServerName}/WebAPI/PartnerSpecificVellaDor/VellaDorClientService.asmx",
                ShortTimeoutSec,
                MessageVersion.Soap12);

            // Without a central management server, ICentralManagementService stays unbound and
            // Init for it throws.
            if (!string.IsNullOrEmpty(CentralManagementServerName)) {
                Bind<ICentralManagementService>(
                    $"{CentralManagementServerName}/CM/CentralManagementService/CentralManagementService.svc",
                    ShortTimeoutSec,
                    MessageVersion.Soap11);
            }

            if (!string.IsNullOrEmpty(EmailRelayServerName)) {
                Bind<IEmailUtilities>(
                    $"{EmailRelayServerName}/rdss/protect/utilities.asmx",
                    ShortTimeoutSec,
                    MessageVersion.Soap12);
            }

            // All nine backup contracts share one host. Most get the medium timeout, IProtectSvc
            // gets the long one, and the utility, process, parameter and bulk services get the
            // short one.
            if (!string.IsNullOrEmpty(_backupServerName)) {
                Bind<IBackupDataService>(
                    $"https://{_backupServerName}/FMS/BackupDataService/BackupDataService.asmx",
                    MediumTimeoutSec,
                    MessageVersion.Soap11);
                Bind<IClientBackupService>(
                    $"https://{_backupServerName}/FMS/ClientBackupService/ClientBackupService.svc",
                    MediumTimeoutSec,
                    MessageVersion.Soap11);
                Bind<IProtectService>(
                    $"https://{_backupServerName}/FMS/ProtectService/ProtectService.asmx",
                    MediumTimeoutSec,
                    MessageVersion.Soap12);
                Bind<IRecover>(
                    $"https://{_backupServerName}/RDSS/protect/recovervb/wsrecovervb.asmx",
                    MediumTimeoutSec,
                    MessageVersion.Soap11);
                Bind<IUtilities>(
                    $"https://{_backupServerName}/RDSS/protect/utilities.asmx",
                    ShortTimeoutSec,
                    MessageVersion.Soap11);
                Bind<IProcess>(
                    $"https://{_backupServerName}/RDSS/protect/dataprocessing/wsprocess1.asmx",
                    ShortTimeoutSec,
                    MessageVersion.Soap11);
                Bind<IParamlist>(
                    $"https://{_backupServerName}/RDSS/protect/getparams/wsparamlist1.asmx",
                    ShortTimeoutSec,
                    MessageVersion.Soap12);
                Bind<IProtectSvc>(
                    $"https://{_backupServerName}/RDSS/protect/protect/wsprotect.asmx",
                    LongTimeoutSec,
                    MessageVersion.Soap11);
                Bind<IBulkWebMethods>(
                    $"https://{_backupServerName}/RDSS/protect/bulkWebMethods.asmx",
                    ShortTimeoutSec,
                    MessageVersion.Soap11);
            }

            // The scheme is http unless uploadViaSsl is set. With no upload server, UploadUrl
            // keeps its empty-string default.
            if (!string.IsNullOrEmpty(_uploadServerName)) {
                UploadUrl = (uploadViaSsl ? "https" : "http") + "://" + _uploadServerName + "/ResTransferServer/Upload.aspx";
            }
        }

        #region Config

        /// <summary>
        /// The short timeout is 120 s (2 min), the medium 300 s (5 min) and the long 10 × 60 = 600
        /// s (10 min).
        /// </summary>
        private const int ShortTimeoutSec = 120;
        private const int MediumTimeoutSec = 300;
        private const int LongTimeoutSec = 10 * 60;

        /// <summary>
        /// Filled only in the constructor and keyed by contract type, so each contract has exactly
        /// one endpoint.
        /// </summary>
        private readonly Dictionary<Type, WebParams> _bindings = new Dictionary<Type, WebParams>();

        private readonly string _backupServerName;
        private readonly string _uploadServerName;

        public virtual string UploadUrl { get; } = string.Empty;

        /// <summary>
        /// The retryAttempts value is passed through unchanged to CreateWebService. An unbound
        /// contract is logged as an error and raises ServiceActivationException instead of
        /// returning null. The debug line is written only when the LogInitWebBinding setting is on.
        /// </summary>
        public IWebService<T> Init<T>(int? retryAttempts = null)
        {
            WebParams binding;
            if (!_bindings.TryGetValue(typeof (T), out binding)) {
                var message = $"Init parameters for [{typeof (T).Name}] not found.";
                Log.Error(message);
                throw new ServiceActivationException(message);
            }
            if (Context.I.LogManager.LogSettings.LogInitWebBinding) {
                Log.Debug("Init '{0}' channel", typeof (T).Name);
            }
            return CreateWebService<T>(binding, retryAttempts);
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if the same contract type is bound twice.
        /// </summary>
        private void Bind<T>(string url, int timeoutSec, MessageVersion messageVersion)
        {
            _bindings.Add(typeof(T), new WebParams(url, timeoutSec, messageVersion));
        }

        #endregion

        /// <summary>
        /// The base binding has no alternative servers, so it reports that nothing changed;
        /// subclasses may override this to switch hosts.
        /// </summary>
        public virtual bool TryUpdateBackupServerName(string oldBackupServerName = null)
        {
            return false;
        }

        public virtual bool TryUpdateUploadServerName()
        {
            return false;
        }

        public virtual void MarkConnectionToBackupServerAsSuccess() { }
        public virtual void MarkConnectionToUploadServerAsSuccess() { }

        /// <summary>
        /// Overridable factory point; the base version builds a WebService from the stored URL,
        /// message version and timeout.
        /// </summary>
        protected virtual IWebService<T> CreateWebService<T>(WebParams wp, int? retryAttempts)
        {
            return new WebService<T>(wp.Url, wp.MessageVersion, wp.TimeoutSec);
        }

        /// <summary>
        /// Unlike Init, an unbound contract yields null here instead of throwing.
        /// </summary>
        public virtual string Url<T>()
        {
            WebParams binding;
            return _bindings.TryGetValue(typeof (T), out binding) ? binding.Url : null;
        }
        
        public virtual string BackupServerName { get { return _backupServerName; } }

        public virtual string UploadServerName { get { return _uploadServerName; } }

        public string InfiniscaleServerName { get; }
        /// <summary>
        /// Alias returning the same value as InfiniscaleServerName.
        /// </summary>
        public string PelnotiaServerName => InfiniscaleServerName;
        public string CentralManagementServerName { get; }
        public string EmailRelayServerName { get; }
    }
}

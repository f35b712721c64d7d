// Stand-in for the vendor's servers as one process on 127.0.0.1: the account web API, central
// management and the e-mail relay answer on an HTTP port (the client's UrlInfiniscale,
// UrlCentralManagement and UrlEmailRelay settings point at BaseUrl); the backup server answers on the
// default HTTPS port (the account info names BackupHost as backup server) with a test certificate
// made at start; uploaded file contents are taken and given back under /blobs/ on a third port, where the
// upload server's Restransfer page also answers (and on UploadHost's default HTTPS and HTTP ports, as the client reads its name).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Text;
using System.Threading;
using System.Xml;
using VALSAFEN.Contracts.BackupServer.FMS.BackupDataService;
using VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService;
using VALSAFEN.Contracts.BackupServer.FMS.ProtectService;
using VALSAFEN.Contracts.BackupServer.RDSS;
using VALSAFEN.Contracts.CentralManagement.ServiceContracts;
using VALSAFEN.Contracts.Pelnotia.EmailRelay;
using VALSAFEN.Contracts.Pelnotia.UMS.UserService;
using VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Stubs.ServerStandIn
{
    public class StandIn : IDisposable
    {
        private readonly List<ServiceHost> _hosts = new List<ServiceHost>();
        private readonly HashSet<string> _paidUsers = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private HttpListener _blobs;

        public StandIn(string dataFolder, int httpPort = 0, int blobPort = 0)
        {
            Store = new Store(dataFolder);
            // The free ports are held until all are picked, so that no two of them are the same.
            var held = new List<TcpListener>();
            HttpPort = httpPort > 0 ? httpPort : FreePort(held);
            BlobPort = blobPort > 0 ? blobPort : FreePort(held);
            held.ForEach(listener => listener.Stop());
        }

        public Store Store { get; }

        /// <summary>
        /// The migration key the account service hands out (a P-256 pair; its id is "standin-1"),
        /// made when the stand-in starts; artifacts sealed to it can be opened with its private half.
        /// </summary>
        public global::VALSAFEN.Client.Core.Secure.Container.P256KeyPair MigrationKey { get; } = global::VALSAFEN.Client.Core.Secure.Container.P256.GenerateKeyPair();
        public const string MigrationKeyId = "standin-1";

        /// <summary>
        /// Migration artifacts over this many bytes are refused as too large.
        /// </summary>
        public long MaxMigrationArtifactLength { get; set; } = 64L * 1024 * 1024;

        public int HttpPort { get; }
        // Mono's WCF hosts hold their whole port, so the file contents have a port of their own.
        public int BlobPort { get; }
        public string BaseUrl => "http://127.0.0.1:" + HttpPort;
        public string BackupHost => UploadHost;
        public string DownloadUrl => BlobUrl("download");

        // The upload server's Restransfer page (WebBinding's UploadUrl when the upload host is "127.0.0.1:" + BlobPort).
        public string RestransferUrl => "http://127.0.0.1:" + BlobPort + "/ResTransferServer/Upload.aspx";

        // The rebranding content (the client's UrlRebranding); Mono's WCF hosts hold the HTTP port, so it is served beside the blobs.
        public string ContentUrl => "http://127.0.0.1:" + BlobPort + "/content";
        // The backup and upload server the account info names: FailOverWebBinding puts a refreshed name into its URLs
        // as the host alone, so the backup services answer on the default HTTPS port, and the Restransfer page on the
        // default HTTPS and HTTP ports too (the account's uploads use SSL unless the user turns it off).
        public const string UploadHost = "127.0.0.1";
        private const int HttpsPort = 443;

        public string BlobUrl(string serverFileName)
        {
            return "http://127.0.0.1:" + BlobPort + "/blobs/" + serverFileName;
        }

        public void Start()
        {
            TestCertificate.InstallFor(HttpsPort);

            Host<IClientService>(new ClientServiceStandIn(this), BaseUrl + "/WebAPI/ClientService/ClientService.asmx", MessageVersion.Soap12);
            Host<IUserService>(new UserServiceStandIn(this), BaseUrl + "/UMS/UserService/UserService.asmx", MessageVersion.Soap11);
            Host<ICentralManagementService>(new CentralManagementStandIn(this), BaseUrl + "/CM/CentralManagementService/CentralManagementService.svc", MessageVersion.Soap11);
            Host<VALSAFEN.Contracts.Pelnotia.ClientMessaging.IClientMessagingService>(new ClientMessagingStandIn(this), BaseUrl + "/WebApi/ClientMessagingService/ClientMessagingService.svc", MessageVersion.Soap11);
            Host<VALSAFEN.Contracts.Pelnotia.EmailRelay.IEmailUtilities>(new EmailRelayStandIn(this), BaseUrl + "/rdss/protect/utilities.asmx", MessageVersion.Soap12);
            Host<IWsUsers>(new WsUsersStandIn(this), BaseUrl + "/WebAPI/wsUsers.asmx", MessageVersion.Soap11);

            string backup = "https://" + BackupHost;
            Host<IBackupDataService>(new BackupDataStandIn(this), backup + "/FMS/BackupDataService/BackupDataService.asmx", MessageVersion.Soap11);
            Host<IClientBackupService>(new ClientBackupStandIn(this), backup + "/FMS/ClientBackupService/ClientBackupService.svc", MessageVersion.Soap11);
            Host<IProtectService>(new ProtectServiceStandIn(this), backup + "/FMS/ProtectService/ProtectService.asmx", MessageVersion.Soap12);
            Host<IRecover>(new RecoverStandIn(this), backup + "/RDSS/protect/recovervb/wsrecovervb.asmx", MessageVersion.Soap11);
            Host<IUtilities>(new UtilitiesStandIn(this), backup + "/RDSS/protect/utilities.asmx", MessageVersion.Soap11);
            Host<IProcess>(new ProcessStandIn(this), backup + "/RDSS/protect/dataprocessing/wsprocess1.asmx", MessageVersion.Soap11);
            Host<IParamlist>(new ParamlistStandIn(this), backup + "/RDSS/protect/getparams/wsparamlist1.asmx", MessageVersion.Soap12);
            Host<IProtectSvc>(new ProtectSvcStandIn(this), backup + "/RDSS/protect/protect/wsprotect.asmx", MessageVersion.Soap11);
            Host<IBulkWebMethods>(new BulkWebMethodsStandIn(this), backup + "/RDSS/protect/bulkWebMethods.asmx", MessageVersion.Soap11);
            // The old CalnoNo client calls the data server under RDSS1, the utilities in their older form.
            Host<IProcess>(new ProcessStandIn(this), backup + "/RDSS1/protect/dataprocessing/wsprocess1.asmx", MessageVersion.Soap11);
            Host<IOldUtilities>(new OldUtilitiesStandIn(this), backup + "/RDSS1/protect/utilities.asmx", MessageVersion.Soap11);

            _blobs = new HttpListener();
            _blobs.Prefixes.Add(BlobUrl(string.Empty));
            _blobs.Prefixes.Add(RestransferUrl.Substring(0, RestransferUrl.LastIndexOf('/') + 1));
            _blobs.Prefixes.Add(ContentUrl + "/");
            // Mono's WCF hosts listen on every address of their port, so the page there is under the same wildcard.
            _blobs.Prefixes.Add("https://*:" + HttpsPort + "/ResTransferServer/");
            _blobs.Prefixes.Add("http://" + UploadHost + ":80/ResTransferServer/");
            _blobs.Start();
            new Thread(ServeBlobs) { IsBackground = true, Name = "StandIn blobs" }.Start();
        }

        public void Dispose()
        {
            foreach (var host in _hosts)
                host.Close(TimeSpan.FromSeconds(5));
            _hosts.Clear();
            if (_blobs != null)
                _blobs.Close();
            _blobs = null;
            TestCertificate.RemoveFor(HttpsPort);
        }

        /// <summary>
        /// Lets the next commercial sign-up of this user be paid; without it the payment is refused.
        /// </summary>
        public void AcceptPayment(string userName)
        {
            lock (_paidUsers) _paidUsers.Add(userName);
        }

        public bool IsPaymentAccepted(string userName)
        {
            lock (_paidUsers) return userName != null && _paidUsers.Contains(userName);
        }

        /// <summary>
        /// The message the messaging service hands out: an HTML page placed under the blob server.
        /// </summary>
        public VALSAFEN.Contracts.Pelnotia.ClientMessaging.GetMessageResult Message { get; private set; }

        public void PutMessage(int messageId, string html)
        {
            string name = "message" + messageId + ".html";
            File.WriteAllText(Store.BlobPath(name), html);
            Message = new VALSAFEN.Contracts.Pelnotia.ClientMessaging.GetMessageResult { MessageId = messageId, MessageUrl = BlobUrl(name), WindowWidth = 400, WindowHeight = 300 };
        }

        /// <summary>
        /// An entity's account-generation token (the account creator's GenerationToken), kept in
        /// store.xml beside the accounts; accounts are created by token only for a token stored there,
        /// with the entity it was given for.
        /// </summary>
        public void AddGenerationToken(string token, int entityId)
        {
            Store.Change(d =>
            {
                d.GenerationTokens.Add(new StoredGenerationToken { Token = token, EntityId = entityId });
                return 0;
            });
        }

        public bool IsGenerationToken(string token, int entityId)
        {
            return Store.Read(d => token != null && d.GenerationTokens.Any(t => t.Token == token && t.EntityId == entityId));
        }

        /// <summary>
        /// A new account, in the given entity or else in an entity of its own.
        /// </summary>
        public ResultCode CreateAccount(string userName, string password, string firstName, string email, bool isUltraSafe, bool isTrial, int? entityId = null)
        {
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
                return ResultCode.InvalidInputParameters;
            return Store.Change(d =>
            {
                if (d.Accounts.Any(a => string.Equals(a.UserName, userName, StringComparison.OrdinalIgnoreCase)))
                    return ResultCode.UserNameAlreadyTaken;
                d.Accounts.Add(new StoredAccount
                {
                    UserName = userName, Password = password, FirstName = firstName, Email = email, IsUltraSafe = isUltraSafe,
                    IsTrial = isTrial, EntityId = entityId ?? d.NextEntityId++, SignupDate = DateTime.UtcNow,
                    Token = Guid.NewGuid().ToString("N"), EncryptionKey = Convert.ToBase64String(RandomBytes(32))
                });
                return ResultCode.Success;
            });
        }

        /// <summary>
        /// Adds a version to the user's file at this place (the file is made on its first version).
        /// </summary>
        public long AddVersion(string userName, string systemName, string folderPath, string fileName, long size, DateTime modifyDateUtc, string hash, string serverFileName)
        {
            return Store.Change(d =>
            {
                var file = d.Files.FirstOrDefault(f => f.UserName == userName && !f.Deleted && f.SystemName == systemName
                                                       && TrimFolder(f.FolderPath) == TrimFolder(folderPath) && f.FileName == fileName);
                if (file == null)
                {
                    file = new StoredFile { FileId = d.NextId++, UserName = userName, SystemName = systemName, FolderPath = folderPath, FileName = fileName };
                    d.Files.Add(file);
                }
                var version = new StoredVersion
                {
                    VersionId = d.NextId++, Size = size, ModifyDateUtc = modifyDateUtc, BackupDate = DateTime.UtcNow, Hash = hash, ServerFileName = serverFileName
                };
                file.Versions.Add(version);
                return version.VersionId;
            });
        }

        public string Encrypt(string text)
        {
            if (text == null) return null;
            using (var aes = NewAes())
            using (var enc = aes.CreateEncryptor())
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                // The client reads an encrypted string as decimal byte values joined by ':'.
                return string.Join(":", aes.IV.Concat(enc.TransformFinalBlock(bytes, 0, bytes.Length)));
            }
        }

        public string Decrypt(string text)
        {
            if (text == null) return null;
            var bytes = text.Split(':').Select(byte.Parse).ToArray();
            using (var aes = NewAes())
            {
                aes.IV = bytes.Take(16).ToArray();
                using (var dec = aes.CreateDecryptor())
                    return Encoding.UTF8.GetString(dec.TransformFinalBlock(bytes, 16, bytes.Length - 16));
            }
        }

        public static string Sha256Hex(string text)
        {
            using (var sha = SHA256.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty)).Select(b => b.ToString("x2")));
        }

        /// <summary>
        /// Folder paths compare without separators at either end.
        /// </summary>
        public static string TrimFolder(string folder)
        {
            return (folder ?? string.Empty).Trim('\\', '/');
        }

        private Aes NewAes()
        {
            string key = Store.Change(d => d.SecretKey ?? (d.SecretKey = Convert.ToBase64String(RandomBytes(32))));
            var aes = Aes.Create();
            aes.Key = Convert.FromBase64String(key);
            return aes;
        }

        internal static byte[] RandomBytes(int count)
        {
            var bytes = new byte[count];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(bytes);
            return bytes;
        }

        /// <summary>
        /// The same binding the client's WebService builds: text encoding of the given SOAP version
        /// over HTTP or HTTPS, XmlSerializer unless the contract asks for data contracts.
        /// </summary>
        private void Host<T>(object service, string url, MessageVersion messageVersion)
        {
            bool https = url.StartsWith("https", StringComparison.OrdinalIgnoreCase);
            var binding = new CustomBinding();
            binding.Elements.Add(new TextMessageEncodingBindingElement { ReaderQuotas = XmlDictionaryReaderQuotas.Max, MessageVersion = messageVersion, WriteEncoding = Encoding.UTF8 });
            binding.Elements.Add(https
                ? new HttpsTransportBindingElement { MaxReceivedMessageSize = int.MaxValue, MaxBufferSize = int.MaxValue }
                : new HttpTransportBindingElement { MaxReceivedMessageSize = int.MaxValue, MaxBufferSize = int.MaxValue });

            var host = new ServiceHost(service);
            var endpoint = host.AddServiceEndpoint(typeof(T), binding, url);
            var attribute = typeof(T).GetCustomAttributes(typeof(EndpointIdentifierAttribute), false).FirstOrDefault() as EndpointIdentifierAttribute;
            if (attribute == null || attribute.SerializerType == EndpointIdentifierAttribute.SerializerTypes.Xml)
            {
                // Mono's host does not apply the contracts' [XmlSerializerFormat] on its own.
                foreach (var op in endpoint.Contract.Operations)
                {
                    var behavior = op.Behaviors.Find<XmlSerializerOperationBehavior>();
                    if (behavior == null)
                    {
                        op.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                        behavior = new XmlSerializerOperationBehavior(op);
                        op.Behaviors.Add(behavior);
                    }
                    behavior.XmlSerializerFormatAttribute.SupportFaults = true;
                }
            }
            host.Open();
            _hosts.Add(host);
        }

        private void ServeBlobs()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _blobs.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => ServeBlob(context));
            }
        }

        /// <summary>
        /// PUT or POST /blobs/{name} keeps the body (answering its hashes in x-goog-hash, which the GCP plug-in checks); GET /blobs/{name} or /blobs/download?rand2={fileId}&amp;rand3={versionId} gives it back; DELETE /blobs/{name} removes it.
        /// </summary>
        private void ServeBlob(HttpListenerContext context)
        {
            var response = context.Response;
            if (context.Request.Url.AbsolutePath.StartsWith("/ResTransferServer/"))
            {
                ServeRestransfer(context);
                return;
            }
            if (context.Request.Url.AbsolutePath.StartsWith("/content/"))
            {
                ServeContent(context);
                return;
            }
            try
            {
                string name = context.Request.Url.AbsolutePath.Substring("/blobs/".Length);
                if (context.Request.HttpMethod == "DELETE")
                {
                    string path = Store.BlobPath(name);
                    response.StatusCode = File.Exists(path) ? 204 : 404;
                    File.Delete(path);
                }
                else if (context.Request.HttpMethod == "PUT" || context.Request.HttpMethod == "POST")
                {
                    // An S3 client signing its body in chunks (aws-chunked) sends the bytes between chunk headers.
                    if ((context.Request.Headers["x-amz-content-sha256"] ?? string.Empty).StartsWith("STREAMING-"))
                        File.WriteAllBytes(Store.BlobPath(name), AwsChunkedBody(context.Request.InputStream));
                    else
                    using (var file = File.Create(Store.BlobPath(name)))
                        context.Request.InputStream.CopyTo(file);
                    response.Headers["x-goog-hash"] = GoogHash(File.ReadAllBytes(Store.BlobPath(name)));
                    response.Headers["ETag"] = S3ETag(File.ReadAllBytes(Store.BlobPath(name)));
                    response.StatusCode = 200;
                }
                else
                {
                    if (name == "download")
                    {
                        long fileId, versionId;
                        long.TryParse(context.Request.QueryString["rand2"], out fileId);
                        long.TryParse(context.Request.QueryString["rand3"], out versionId);
                        SendFile(response, Store.Read(d => d.Files.Where(f => f.FileId == fileId && !f.Deleted).SelectMany(f => f.Versions
                            .Where(v => v.VersionId == versionId).Select(v => Store.BlobPath(f.UserName, v.ServerFileName))).FirstOrDefault()));
                    }
                    else
                        SendFile(response, Store.BlobPath(name));
                }
            }
            catch (Exception)
            {
                response.StatusCode = 500;
            }
            response.Close();
        }

        /// <summary>
        /// The rebranding content: GET /content/{entity}/{file} gives the file from the
        /// data folder's content/{entity}/ (an entity's logo, banners, icon and rebranding.xml), or 404
        /// when the entity has none, which the client reads as "no such branding".
        /// </summary>
        private void ServeContent(HttpListenerContext context)
        {
            var response = context.Response;
            var parts = context.Request.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            SendFile(response, parts.Length == 3 ? Path.Combine(Store.Folder, "content", parts[1], parts[2]) : null);
            response.Close();
        }

        /// <summary>
        /// Answers the file's bytes, or 404 when there is none.
        /// </summary>
        private static void SendFile(HttpListenerResponse response, string path)
        {
            if (path == null || !File.Exists(path))
            {
                response.StatusCode = 404;
                return;
            }
            var bytes = File.ReadAllBytes(path);
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// The Restransfer page (the EllaRix plug-in's transfer channel): ?file={server path} names a
        /// package by the path's last two parts (the account's folder and the file); POST with
        /// offset={n}&amp;last={0|1} writes the body there (409 when n is not the package's length);
        /// GET and POST answer "length;CRC32" (hex) of what the package holds.
        /// </summary>
        private void ServeRestransfer(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                string file = context.Request.QueryString["file"] ?? string.Empty;
                var parts = file.Split('\\', '/');
                string path = Path.Combine(Store.Folder, "packages", parts[parts.Length - 2], parts[parts.Length - 1]);
                var held = File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
                if (context.Request.HttpMethod == "POST")
                {
                    var body = new MemoryStream();
                    context.Request.InputStream.CopyTo(body);
                    if (long.Parse(context.Request.QueryString["offset"] ?? "0") != held.Length)
                    {
                        response.StatusCode = 409;
                        response.Close();
                        return;
                    }
                    held = held.Concat(body.ToArray()).ToArray();
                    File.WriteAllBytes(path, held);
                }
                var answer = Encoding.ASCII.GetBytes(held.Length + ";" + Force.Crc32.Crc32Algorithm.Compute(held).ToString("X8"));
                response.StatusCode = 200;
                response.OutputStream.Write(answer, 0, answer.Length);
            }
            catch (Exception)
            {
                response.StatusCode = 500;
            }
            response.Close();
        }

        /// <summary>
        /// The hashes a GCS signed-URL upload answers with (the GCP plug-in checks its CRC32C):
        /// base64 MD5 and base64 big-endian CRC32C of the bytes taken.
        /// </summary>
        private static string GoogHash(byte[] bytes)
        {
            uint crc = Force.Crc32.Crc32CAlgorithm.Compute(bytes);
            var crcBytes = BitConverter.GetBytes(crc);
            if (BitConverter.IsLittleEndian) Array.Reverse(crcBytes);
            using (var md5 = MD5.Create())
                return "md5=" + Convert.ToBase64String(md5.ComputeHash(bytes)) + ",crc32c=" + Convert.ToBase64String(crcBytes);
        }

        /// <summary>
        /// The ETag an S3 single-part PUT answers with (the S3 plug-in's Wasabi transport checks it):
        /// the quoted lower-case hex MD5 of the bytes taken.
        /// </summary>
        private static string S3ETag(byte[] bytes)
        {
            using (var md5 = MD5.Create())
                return "\"" + BitConverter.ToString(md5.ComputeHash(bytes)).Replace("-", "").ToLowerInvariant() + "\"";
        }

        /// <summary>
        /// The payload of an aws-chunked body: chunks of "hex-size;chunk-signature=...\r\n", the
        /// bytes and "\r\n", up to the chunk of size 0.
        /// </summary>
        private static byte[] AwsChunkedBody(Stream input)
        {
            var result = new MemoryStream();
            while (true)
            {
                var header = new StringBuilder();
                int b;
                while ((b = input.ReadByte()) >= 0 && b != '\n')
                    if (b != '\r') header.Append((char)b);
                int size = Convert.ToInt32(header.ToString().Split(';')[0], 16);
                if (size == 0) return result.ToArray();
                var buffer = new byte[size];
                for (int read = 0; read < size; )
                {
                    int n = input.Read(buffer, read, size - read);
                    if (n <= 0) return result.ToArray();
                    read += n;
                }
                result.Write(buffer, 0, size);
                input.ReadByte();
                input.ReadByte();
            }
        }

        private static int FreePort(List<TcpListener> held)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            held.Add(listener);
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }
    }
}

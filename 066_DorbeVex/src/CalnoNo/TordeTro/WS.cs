using System;
using CalnoNo.WSAuthetication;
using CalnoNo.WSClientService;
using CalnoNo.WSConfig;
using CalnoNo.WSPelnoTia;
using CalnoNo.WSPrecess1;
using CalnoNo.WSUserServices;
using CalnoNo.WSUtilities;

namespace CalnoNo.TordeTro
{
    /// <summary>
    /// The web services of the client, which the first commit does not hold: the global server's
    /// (users, user and client services at their configured addresses) and the data server's
    /// (authentication, data processing, config, utilities), which ReCreateWebServices points at
    /// the server address the global server named for the login.
    /// </summary>
    public static class WS
    {
        private static auth _autentication;
        private static wsprocess1 _process;
        private static wsconfig _config;
        private static utilities _utilities;

        private static wsUsers _users;
        private static UserService _userServices;
        private static ClientService _clientService;

        /// <summary>
        /// The data server the services were last pointed at.
        /// </summary>
        public static string ServerUrl { get; private set; }

        /// <summary>
        /// The backup server the client service named at sign-in.
        /// </summary>
        public static string DataServer { get; private set; }

        public static void ReCreateWebServices(string serverUrl)
        {
            ServerUrl = serverUrl;

            _autentication = new auth { Url = OnServer(serverUrl, "/RDSS1/protect/authentication/auth.asmx") };
            _process = new wsprocess1 { Url = OnServer(serverUrl, "/RDSS1/protect/dataprocessing/wsprocess1.asmx") };
            _config = new wsconfig();
            _config.Url = OnServer(serverUrl, new Uri(_config.Url).AbsolutePath);
            _utilities = new utilities();
            _utilities.Url = OnServer(serverUrl, new Uri(_utilities.Url).AbsolutePath);
        }

        public static void SetDataServer(string dataServer)
        {
            DataServer = dataServer;
        }

        public static auth GetAutentication()
        {
            return Get(ref _autentication);
        }

        public static wsprocess1 GetProcess()
        {
            return Get(ref _process);
        }

        public static wsconfig GetConfig()
        {
            return Get(ref _config);
        }

        public static utilities GetUtilities()
        {
            return Get(ref _utilities);
        }

        public static wsUsers GetUsers()
        {
            if (_users == null)
                _users = new wsUsers { Url = OnGlobalServer("/WebAPI/wsUsers.asmx") };
            return _users;
        }

        public static UserService GetUserServices()
        {
            if (_userServices == null)
                _userServices = new UserService();
            return _userServices;
        }

        public static ClientService GetClientService()
        {
            if (_clientService == null)
                _clientService = new ClientService();
            return _clientService;
        }

        private static T Get<T>(ref T service) where T : class
        {
            if (service == null)
                ReCreateWebServices(ServerUrl);
            return service;
        }

        // The address the global server names is a host (with its port, if any); the path is the
        // service's own.
        private static string OnServer(string serverUrl, string path)
        {
            string server = string.IsNullOrEmpty(serverUrl) ? "localhost" : serverUrl;
            return (server.Contains("://") ? server.TrimEnd('/') : "http://" + server) + path;
        }

        // The users service stands on the global server beside the client service.
        private static string OnGlobalServer(string path)
        {
            Uri clientService = new Uri(Properties.Settings.Default.CalnoNo_WSClientService_ClientService);
            return clientService.GetLeftPart(UriPartial.Authority) + path;
        }
    }
}

// Stand-in for the remote-control hub server (ASP.NET SignalR 2 with the hub "BackupClientsHub" and
// the channel login /Login/AccountChannelLogin), which cannot be had: no SignalR server package restores
// here. A small HttpListener on 127.0.0.1 speaks the SignalR 2 long-polling protocol that the 2.4.2
// client falls back to (negotiate, connect, start, poll, send, abort), answers the hub methods of
// 015's BackupClientsHubMethods that the client calls, records every call, and pushes events
// (BackupClientsHubEvents) to the connected clients. The login accepts any non-empty account token
// and sets the auth and session cookies; the hub refuses requests without the auth cookie.
// WatchScripts lets a user of the stand-in put scripts to the clients: each NAME.xml put into the
// folder is sent as XML command script NAME to the connections of the account it names (UserName, the
// account AccountOfToken finds for each login), and the result a client answers is written to NAME.result.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VALSAFEN.Contracts.RemoteControl;

namespace VALSAFEN.Stubs.ServerStandIn
{
    public class HubStandIn : IDisposable
    {
        public const string AuthCookie = ".ASPXAUTH";
        private const string HubName = "BackupClientsHub";

        private readonly ConcurrentDictionary<string, BlockingCollection<JObject>> _clients = new ConcurrentDictionary<string, BlockingCollection<JObject>>();
        private readonly BlockingCollection<HubCall> _calls = new BlockingCollection<HubCall>();
        // The account of each login cookie and of each connection.
        private readonly ConcurrentDictionary<string, string> _loginAccounts = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, string> _connectionAccounts = new ConcurrentDictionary<string, string>();
        private HttpListener _listener;
        private int _messageId;
        private string _scriptsFolder;

        public HubStandIn(int port = 0)
        {
            Port = port > 0 ? port : FreePort();
        }

        public int Port { get; }

        /// <summary>The account whose token a login gives (the server's accounts); unset, a script goes to every client.</summary>
        public Func<string, string> AccountOfToken { get; set; }
        public string Url => "http://127.0.0.1:" + Port;

        public class HubCall
        {
            public string Method;
            public JArray Args;
        }

        public void Start()
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "Hub stand-in" }.Start();
        }

        public void Dispose()
        {
            if (_listener != null)
                _listener.Close();
            _listener = null;
            foreach (var queue in _clients.Values)
                queue.CompleteAdding();
        }

        /// <summary>Number of clients connected to the hub.</summary>
        public int ClientCount => _clients.Count;

        /// <summary>Raises a hub event on every connected client.</summary>
        public void SendToClients(string eventName, params object[] args)
        {
            Send(_clients.Values, eventName, args);
        }

        private static void Send(IEnumerable<BlockingCollection<JObject>> clients, string eventName, params object[] args)
        {
            var message = new JObject { ["H"] = HubName, ["M"] = eventName, ["A"] = JArray.FromObject(args) };
            foreach (var queue in clients)
                queue.TryAdd(message);
        }

        /// <summary>
        /// Sends each NAME.xml put into the folder, once a client is connected, to the clients as the
        /// XML command script NAME (the file becomes NAME.xml.sent); answered results go to NAME.result.
        /// </summary>
        public void WatchScripts(string folder)
        {
            Directory.CreateDirectory(folder);
            _scriptsFolder = folder;
            Console.WriteLine("Hub scripts: put NAME.xml into " + folder);
            new Thread(() =>
            {
                while (_listener != null)
                {
                    foreach (var file in Directory.GetFiles(folder, "*.xml"))
                    {
                        string name = Path.GetFileNameWithoutExtension(file);
                        string body = File.ReadAllText(file);
                        var clients = ClientsOf(ScriptAccount(body));
                        if (clients.Length == 0)
                            continue;
                        File.Move(file, file + ".sent");
                        Send(clients, "ExecuteScript", new ExecuteScriptData { CommandId = name, ScriptTypeCode = (int)ScriptTypeCodes.XmlCommand, ScriptBody = body, ScriptFriendlyName = name });
                        Console.WriteLine("Hub: script " + name + " sent");
                    }
                    Thread.Sleep(500);
                }
            }) { IsBackground = true, Name = "Hub scripts" }.Start();
        }

        private static string ScriptAccount(string body)
        {
            try { return (string)XDocument.Parse(body).Root.Element("UserName"); }
            catch (Exception) { return null; }
        }

        private BlockingCollection<JObject>[] ClientsOf(string account)
        {
            return _clients.Where(c => account == null || AccountOfToken == null
                    || string.Equals(_connectionAccounts.TryGetValue(c.Key, out var own) ? own : null, account, StringComparison.OrdinalIgnoreCase))
                .Select(c => c.Value).ToArray();
        }

        /// <summary>The next hub method call a client made, or null when none comes in time.</summary>
        public HubCall NextCall(TimeSpan timeout)
        {
            return _calls.TryTake(out var call, timeout) ? call : null;
        }

        private void Serve()
        {
            var listener = _listener;
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                string path = request.Url.AbsolutePath.TrimEnd('/');
                string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                if (path.StartsWith("/Login/", StringComparison.OrdinalIgnoreCase))
                {
                    Write(response, Login(body, response));
                    return;
                }
                if (request.Cookies[AuthCookie] == null)
                {
                    response.StatusCode = 403;
                    response.Close();
                    return;
                }
                string token = request.QueryString["connectionToken"];
                switch (path.Substring(path.LastIndexOf('/') + 1).ToLowerInvariant())
                {
                    case "negotiate":
                        string id = Guid.NewGuid().ToString();
                        Write(response, new JObject
                        {
                            ["Url"] = "/signalr", ["ConnectionToken"] = id, ["ConnectionId"] = id,
                            ["KeepAliveTimeout"] = null, ["DisconnectTimeout"] = 30.0, ["ConnectionTimeout"] = 110.0,
                            ["TryWebSockets"] = false, ["ProtocolVersion"] = request.QueryString["clientProtocol"],
                            ["TransportConnectTimeout"] = 5.0, ["LongPollDelay"] = 0.0
                        });
                        break;
                    case "connect":
                    case "reconnect":
                        if (request.QueryString["transport"] != "longPolling")
                        {
                            // Only long polling is spoken; the client's automatic transport then falls back to it.
                            response.StatusCode = 400;
                            response.Close();
                            return;
                        }
                        _clients.GetOrAdd(token, _ => new BlockingCollection<JObject>());
                        _loginAccounts.TryGetValue(request.Cookies[AuthCookie].Value, out var account);
                        _connectionAccounts[token] = account;
                        Console.WriteLine("Hub: client " + account + " connected (" + _clients.Count + " connected)");
                        Write(response, new JObject { ["C"] = Cursor(), ["S"] = 1, ["M"] = new JArray() });
                        break;
                    case "start":
                        Write(response, new JObject { ["Response"] = "started" });
                        break;
                    case "poll":
                        Write(response, Poll(token));
                        break;
                    case "send":
                        Write(response, Invoke(FormValue(body, "data")));
                        break;
                    case "abort":
                        _clients.TryRemove(token, out var queue);
                        Console.WriteLine("Hub: client left (" + _clients.Count + " connected)");
                        response.Close();
                        break;
                    default:
                        response.StatusCode = 404;
                        response.Close();
                        break;
                }
            }
            catch (Exception)
            {
                try { response.StatusCode = 500; response.Close(); } catch (Exception) { }
            }
        }

        private JObject Login(string body, HttpListenerResponse response)
        {
            var info = JObject.Parse(body);
            if (string.IsNullOrEmpty((string)info["BackupAccountAuthToken"]))
                return new JObject { ["Succeeded"] = false, ["Details"] = "No account token" };
            string cookie = Guid.NewGuid().ToString("N");
            _loginAccounts[cookie] = AccountOfToken?.Invoke((string)info["BackupAccountAuthToken"]);
            response.Headers.Add("Set-Cookie", AuthCookie + "=" + cookie + "; path=/");
            response.Headers.Add("Set-Cookie", "ASP.NET_SessionId=" + Guid.NewGuid().ToString("N") + "; path=/");
            return new JObject { ["Succeeded"] = true };
        }

        private JObject Poll(string token)
        {
            var messages = new JArray();
            if (token != null && _clients.TryGetValue(token, out var queue))
            {
                try
                {
                    if (queue.TryTake(out var first, TimeSpan.FromSeconds(5)))
                    {
                        messages.Add(first);
                        while (queue.TryTake(out var next))
                            messages.Add(next);
                    }
                }
                catch (ObjectDisposedException) { }
                catch (InvalidOperationException) { }
            }
            return new JObject { ["C"] = Cursor(), ["M"] = messages };
        }

        private JObject Invoke(string data)
        {
            var invocation = JObject.Parse(data);
            var call = new HubCall { Method = (string)invocation["M"], Args = (JArray)invocation["A"] ?? new JArray() };
            _calls.Add(call);
            Console.WriteLine("Hub: " + call.Method + " " + call.Args.ToString(Formatting.None));
            if (call.Method == "NotifyScriptExecuted" && _scriptsFolder != null)
                File.WriteAllText(Path.Combine(_scriptsFolder, (string)call.Args[0]["CommandId"] + ".result"), call.Args[0].ToString());
            JToken result;
            switch (call.Method)
            {
                case "PingServer":
                    result = JToken.FromObject(DateTime.Now - call.Args[0].ToObject<DateTime>());
                    break;
                case "NotifyScriptRecieved":
                case "NotifyScriptExecuted":
                    result = new JObject { ["ErrorCode"] = 0, ["Message"] = "OK" };
                    break;
                default:
                    return new JObject { ["I"] = invocation["I"], ["E"] = "Unknown hub method " + call.Method };
            }
            return new JObject { ["I"] = invocation["I"], ["R"] = result };
        }

        private static string FormValue(string form, string name)
        {
            foreach (var pair in form.Split('&'))
                if (pair.StartsWith(name + "="))
                    return WebUtility.UrlDecode(pair.Substring(name.Length + 1));
            return null;
        }

        private string Cursor()
        {
            return Interlocked.Increment(ref _messageId).ToString();
        }

        private static void Write(HttpListenerResponse response, JObject json)
        {
            var bytes = Encoding.UTF8.GetBytes(json.ToString(Formatting.None));
            response.ContentType = "application/json; charset=UTF-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        private static int FreePort()
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }
    }
}

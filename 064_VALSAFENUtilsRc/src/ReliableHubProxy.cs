/*
 * Keeps one SignalR hub connection per instance and turns asynchronous hub calls into blocking
 * calls that reopen the connection and retry on failure. A derived class names hub methods and
 * events with the CM and CE enums, and Invoke and On translate enum members into names on the
 * underlying hub proxy. ExecMethodSync drives each call: EnsureConnectionIsOpen creates or reopens
 * the connection under the _candy lock, and the async method runs with CheckTask as its
 * continuation. HandleExecMethodSyncException then sleeps for another attempt, forces a relogin
 * through Disconnect, or throws. Opening a new connection fetches fresh login cookies, and all
 * waits and counts come from ProxyParams.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNet.SignalR.Client.Hubs;
using VALSAFEN.Utils.Rc.Common;
using System.Threading.Tasks;

namespace VALSAFEN.Utils.Rc
{
    /// <summary>
    /// AttemptsCount and WaitInMsBeforeNextAttempt bound the polling for state changes in
    /// EnsureConnectionIsOpen and CloseHubConnection, and WaitForOpenInMs bounds each connection
    /// start. ReExecuteAttemptsCount caps the calls made per ExecMethodSync, at most 255 as a byte.
    /// </summary>
    public struct ReliableHubProxyParams
    {
        public bool AutoOpenConnection;
        public int AttemptsCount;
        public int WaitInMsBeforeNextAttempt;
        public int WaitForOpenInMs;
        public byte ReExecuteAttemptsCount;
    }

    /// <summary>
    /// CM and CE must be enums; their member names are sent verbatim as hub method and event names.
    /// </summary>
    public abstract class ReliableHubProxy<CM, CE> : IReliableHubProxy, IDisposable where CM : struct where CE : struct
    {



        public string _hubUrl;
        private string _loginPath;
        protected string _hubName;

        private Microsoft.AspNet.SignalR.Client.HubConnection _connection;
        private Microsoft.AspNet.SignalR.Client.IHubProxy _hubProxy;
        private ReliableHubProxyParams _proxyParams;
        private IHubConnectionEventsHandler _connectionEventsHandler;
        private IHubLog _hubLog;
        private IHubCookiesProvider _cookiesProvider;
        public event Action<IReliableHubProxy> OnHubConnectionClosed;
        public event Action<IReliableHubProxy> OnHubConnectionOpened;
        /// <summary>
        /// Lock for creating, starting and closing the connection; Monitor locks are reentrant, so
        /// the nested locking among EnsureConnectionIsOpen, OpenConnectionInternal and
        /// CloseHubConnection on one thread does not deadlock.
        /// </summary>
        private object _candy = new object();
        /// <summary>
        /// Connection id recorded after the last successful open, so log lines still carry an id
        /// while _connection is null; set to an error marker when an open times out.
        /// </summary>
        private string _initialConnectionId = "(not initialized yet)";
        /// <summary>
        /// Source of the random back-off applied after timeouts.
        /// </summary>
        private System.Random _random = new Random((int)DateTime.Now.Ticks);




        public ReliableHubProxy(string hubUrl, IHubLog hubLog, string loginPath, string hubName, IHubCookiesProvider cookiesProvider)
        {

            // The struct constraint admits any value type, so being an enum is checked here.
            if (!typeof(CM).IsEnum)
            {
                throw new ApplicationException("Type CM must be an enum with the list of the hub method");
            }
            if (!typeof(CE).IsEnum)
            {
                throw new ApplicationException("Type CE must be an enum with the list of the hub events");
            }

            // All fields start at zero until the owner sets ProxyParams: with 0 attempts no
            // ExecMethodSync loop body runs, and a 0 ms open wait times out.
            _proxyParams = new ReliableHubProxyParams();

            _connectionEventsHandler = new HubConnectionEventsHandler(this);


            if (string.IsNullOrWhiteSpace(hubName))
            {
                throw new ArgumentNullException("hubName");
            }

            _hubName = hubName;

            if (hubLog == null)
            {
                throw new ArgumentNullException("hubLog");
            }
            _hubLog = hubLog;

            if (cookiesProvider == null)
            {
                throw new ArgumentNullException("cookiesProvider");
            }
            _cookiesProvider = cookiesProvider;


            if (string.IsNullOrWhiteSpace(hubUrl))
            {
                throw new ArgumentNullException("hubUrl");
            }

            _hubUrl = hubUrl;

            if (string.IsNullOrWhiteSpace(loginPath))
            {
                throw new ArgumentNullException("loginPath");
            }

            _loginPath = loginPath;
        }

        public ReliableHubProxyParams ProxyParams
        {
            get
            {
                return _proxyParams;
            }
            set
            {
                _proxyParams = value;
            }
        }

        /// <summary>
        /// User defined string identifies the hub endpoint in the log.
        /// </summary>
        public string InternalName { get; set; }

        /// <summary>
        /// The asterisk marks an id taken from _initialConnectionId because no connection object
        /// exists.
        /// </summary>
        public string GetConnectionID()
        {
            if (_connection == null)
            {
                return _initialConnectionId + "*";
            }

            //
            // It is changed after restoring connection.
            //
            return _connection.ConnectionId ?? "(null)";
        }

        /// <summary>
        /// Every log line carries the calling thread, the current connection id and InternalName so
        /// interleaved calls can be told apart.
        /// </summary>
        public void WriteLine(HubLogLevel logLevel, string format, params object[] parameters)
        {
            var threadId = System.Threading.Thread.CurrentThread.ManagedThreadId;

            var conectionId = GetConnectionID();

            var name = this.InternalName;

            _hubLog.WriteLine(threadId, conectionId, name, logLevel, format, parameters);
        }

        public void WriteLine(string format, params object[] parameters)
        {
            WriteLine(HubLogLevel.Info, format, parameters);
        }

        /// <summary>
        /// Continuation used by ExecMethodSync. Inner exceptions are first logged at Debug level
        /// and marked handled so logging itself does not throw; then the task's state decides. A
        /// faulted task rethrows its AggregateException, which faults the continuation and makes
        /// the waiting ExecMethodSync retry. An unfinished task, which a ContinueWith continuation
        /// should not receive, raises HubMethodFailedException. A canceled task passes these checks
        /// and Result then throws.
        /// </summary>
        private T CheckTask<T>(Task<T> task)
        {
            if (task == null)
            {
                throw new System.ArgumentNullException("task");
            }

            if (task.Exception != null)
            {
                task.Exception.Handle(x =>
                {
                    WriteLine(HubLogLevel.Debug, x.ToString());
                    return true;
                });
            }

            if (!task.IsFaulted && !task.IsCompleted)
            {
                throw new HubMethodFailedException("Task is not finished yet.");
            }
            else if (task.IsFaulted && task.Exception != null)
            {
                throw task.Exception;
            }
            else if (!task.IsCompleted || task.IsFaulted)
            {
                throw new HubMethodFailedException("Task is failed.");
            }

            return task.Result;
        }

        /// <summary>
        /// Same checks as the generic overload, for hub calls without a result.
        /// </summary>
        private void CheckTask(Task task)
        {
            if (task == null)
            {
                throw new System.ArgumentNullException("task");
            }

            if (task.Exception != null)
            {
                task.Exception.Handle(x =>
                {
                    WriteLine(HubLogLevel.Debug, x.ToString());
                    return true;
                });
            }

            if (!task.IsFaulted && !task.IsCompleted)
            {
                throw new HubMethodFailedException("Task is not finished yet.");
            }
            else if (task.IsFaulted && task.Exception != null)
            {
                throw task.Exception;
            }
            else if (!task.IsCompleted || task.IsFaulted)
            {
                throw new HubMethodFailedException("Task is failed.");
            }
        }

        /// <summary>
        /// Runs before every attempt. With no connection object it throws unless AutoOpenConnection
        /// is set, in which case OpenHubConnection builds a new one with fresh cookies. Connected
        /// returns at once; Connecting or Reconnecting is polled, e.g. AttemptsCount 3 and
        /// WaitInMsBeforeNextAttempt 500 allow four sleeps, about 2 s, before
        /// HubConnectionTimeoutException. A Disconnected connection, with AutoOpenConnection set,
        /// is restarted on the same object without new cookies.
        /// </summary>
        private void EnsureConnectionIsOpen()
        {
            lock (_candy)
            {
                if (_connection == null || _hubProxy == null)
                {
                    if (_hubProxy == null && _connection != null)
                    {
                        WriteLine(HubLogLevel.Warn, "Connection is initialized when hub proxy is not");
                    }

                    if (!_proxyParams.AutoOpenConnection)
                    {
                        throw new HubException("Connection is not open. OpenHubConnection hasn't executed yet.");
                    }
                    WriteLine(HubLogLevel.Debug, "Connection has not been openned yet. Openning");
                    OpenHubConnection();
                    return;
                }

                if (_connection.State == Microsoft.AspNet.SignalR.Client.ConnectionState.Connected)
                {
                    return;
                }
                else if (_connection.State != Microsoft.AspNet.SignalR.Client.ConnectionState.Disconnected)
                {
                    WriteLine(HubLogLevel.Info, "Connection is being reopened. Waiting ... ");

                    int counter = 0;
                    while (_connection.State != Microsoft.AspNet.SignalR.Client.ConnectionState.Disconnected)
                    {
                        if (_connection.State == Microsoft.AspNet.SignalR.Client.ConnectionState.Connected)
                        {
                            WriteLine(HubLogLevel.Info, "Connection was restored automatically.");

                            return;
                        }
                        System.Threading.Thread.Sleep(_proxyParams.WaitInMsBeforeNextAttempt);
                        if ((++counter) > _proxyParams.AttemptsCount)
                        {
                            WriteLine(HubLogLevel.Error, "Connection was not restored automatically during timeout interval.");
                            throw new HubConnectionTimeoutException("Timeout while waiting for restoring hub connection.");
                        }
                    }

                    WriteLine(HubLogLevel.Warn, "Connection was not restored automatically.");
                }


                WriteLine(HubLogLevel.Warn, "Connection is closed. Trying to reopen it forcible.");


                if (!_proxyParams.AutoOpenConnection)
                {
                    throw new HubException("Connection is not open. The connection state is Disconnected. You have to reopen connection.");
                }

                OpenConnectionInternal(_proxyParams.WaitForOpenInMs);

                // The restart assigns a new id, so the remembered one is refreshed.
                _initialConnectionId = _connection.ConnectionId;

                WriteLine(HubLogLevel.Info, "Connection is reopened. ");
            }
        }

        /// <summary>
        /// Attempts run while the counter is at most ReExecuteAttemptsCount; success breaks out,
        /// and a failure goes to HandleExecMethodSyncException, which either throws or sleeps
        /// before the next attempt.
        /// </summary>
        public void ExecMethodSync(Func<Action<Task>, Task> asyncMethod)
        {
            int counter = 0;
            WriteLine(HubLogLevel.Info, "Executing  {0} ...", asyncMethod.Method.Name);
            while ((++counter) <= _proxyParams.ReExecuteAttemptsCount)
            {
                try
                {
                    EnsureConnectionIsOpen();
                    // Waiting on the continuation makes exceptions from the hub call or from
                    // CheckTask arrive here as an AggregateException.
                    asyncMethod((task) => { CheckTask(task); }).Wait();
                }
                catch (AggregateException ex)
                {
                    // Inner exceptions are logged and marked handled; the aggregate itself is
                    // still passed on for the retry decision.
                    ex.Handle(x =>
                    {
                        WriteLine(HubLogLevel.Info, x.ToString());
                        return true;
                    });
                    HandleExecMethodSyncException(asyncMethod.Method.Name, counter, ex);

                    continue;
                }
                catch (Exception ex)
                {
                    HandleExecMethodSyncException(asyncMethod.Method.Name, counter, ex);
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// HubLoginException, such as a failed cookie fetch, ends retries at once. An HTTP 403
        /// found two InnerException levels below ex triggers Disconnect, so with AutoOpenConnection
        /// the next attempt logs in again with new cookies; on the last attempt it throws
        /// HubForbiddenException instead. Disconnect also releases every On subscription and raises
        /// OnHubConnectionClosed.
        /// </summary>
        private void HandleExecMethodSyncException(string asyncMethod, int counter, Exception ex)
        {
            WriteLine(HubLogLevel.Warn, "Attempt #{0} to execute {2} failed with error. {1}", counter, ex, asyncMethod);

            if (ex is HubLoginException)
            {
                throw ex;
            }

            var webEx = (ex == null || ex.InnerException == null ? null : ex.InnerException.InnerException as System.Net.WebException);
            var webResp = (webEx == null ? null : webEx.Response as System.Net.HttpWebResponse);
            if (webResp != null && webResp.StatusCode == System.Net.HttpStatusCode.Forbidden)
            {
                if (counter >= _proxyParams.ReExecuteAttemptsCount)
                {
                    Disconnect();
                    throw new HubForbiddenException("Access to this hub method is forbidden for you", ex);
                }
                WriteLine(HubLogLevel.Warn, "Access to hub method is forbidden. Trying to relogin.");
                
                Disconnect();
            }
            // A timeout, on ex or its direct inner exception, adds a random pause of 0 to 9999 ms,
            // followed by the regular wait below unless this was the last attempt.
            if (ex is System.TimeoutException || ex.InnerException is System.TimeoutException)
            {
                int random = _random.Next(10000);
                WriteLine(HubLogLevel.Info, "Timeout occurred. Possible hub is overloaded. Susspend thread for {0} ms.", random);
                System.Threading.Thread.Sleep(random);
            }
            // Example: with ReExecuteAttemptsCount 3, failures on attempts 1 and 2 sleep
            // WaitInMsBeforeNextAttempt, and a failure on attempt 3 throws
            // HubMethodFailedException wrapping the last error.
            if (counter >= _proxyParams.ReExecuteAttemptsCount)
            {
                throw new HubMethodFailedException(string.Format("Failed to execute hub method {0}.", asyncMethod), ex);
            }
            System.Threading.Thread.Sleep(_proxyParams.WaitInMsBeforeNextAttempt);
        }

        /// <summary>
        /// Variant for hub calls taking one argument and returning no value; clientTime is handed
        /// unchanged to asyncMethod on every attempt.
        /// </summary>
        public void ExecMethodSync<W>(W clientTime, Func<W, Action<Task>, Task> asyncMethod)
        {
            int counter = 0;
            WriteLine(HubLogLevel.Info, "Executing  {0} ...", asyncMethod.Method.Name);
            while ((++counter) <= _proxyParams.ReExecuteAttemptsCount)
            {
                try
                {
                    EnsureConnectionIsOpen();
                    asyncMethod(clientTime, (task) => { CheckTask(task); }).Wait();
                }
                catch (AggregateException ex)
                {
                    ex.Handle(x =>
                    {
                        WriteLine(HubLogLevel.Info, x.ToString());
                        return true;
                    });
                    HandleExecMethodSyncException(asyncMethod.Method.Name, counter, ex);

                    continue;
                }
                catch (Exception ex)
                {
                    HandleExecMethodSyncException(asyncMethod.Method.Name, counter, ex);
                    continue;
                }

                break;
            }
        }

        /// <summary>
        /// Variant used by the typed proxies. The callback stores the checked result in res through
        /// the closure, and t is the continuation task, so once Wait returns res holds the value;
        /// if no attempt runs, default(T) is returned.
        /// </summary>
        public T ExecMethodSync<T, W>(W clientTime, Func<W, Action<Task<T>>, Task> asyncMethod)
        {
            T res = default(T);
            int counter = 0;
            WriteLine(HubLogLevel.Debug, "Executing  {0} ...", asyncMethod.Method.Name);
            while ((++counter) <= _proxyParams.ReExecuteAttemptsCount)
            {
                try
                {
                    EnsureConnectionIsOpen();
                    var t = asyncMethod(clientTime, (task) => { res = CheckTask(task); });
                    t.Wait();
                }
                catch (AggregateException ex)
                {
                    ex.Handle(x =>
                    {
                        WriteLine(HubLogLevel.Info, x.ToString());
                        return true;
                    });

                    HandleExecMethodSyncException(asyncMethod.Method.Name, counter, ex);

                    continue;
                }
                catch (Exception ex)
                {
                    HandleExecMethodSyncException(asyncMethod.Method.Name, counter, ex);
                    continue;
                }
                break;
            }

            return res;
        }

        /// <summary>
        /// Same loop for a hub call without an argument.
        /// </summary>
        public T ExecMethodSync<T>(Func<Action<Task<T>>, Task> asyncMethod)
        {
            T res = default(T);
            int counter = 0;
            WriteLine(HubLogLevel.Info, "Executing  {0} ...", asyncMethod.Method.Name);
            while ((++counter) <= _proxyParams.ReExecuteAttemptsCount)
            {
                try
                {
                    EnsureConnectionIsOpen();
                    asyncMethod((task) => { res = CheckTask(task); }).Wait();
                }
                catch (AggregateException ex)
                {
                    ex.Handle(x =>
                    {
                        WriteLine(HubLogLevel.Info, x.ToString());
                        return true;
                    });

                    HandleExecMethodSyncException(asyncMethod.Method.Name, counter, ex);

                    continue;
                }
                catch (Exception ex)
                {
                    HandleExecMethodSyncException(asyncMethod.Method.Name, counter, ex);
                    continue;
                }
                break;
            }

            return res;
        }

        /// <summary>
        /// Stops the connection, then polls until Disconnected with the AttemptsCount and
        /// WaitInMsBeforeNextAttempt limits. If that state never comes, HubException is thrown and
        /// the fields keep their values; Disconnect and OpenConnectionInternal clear them in that
        /// case. Connection event handlers are unsubscribed before the references are dropped.
        /// </summary>
        private void CloseHubConnection()
        {
            lock (_candy)
            {
                if (_connection == null)
                {
                    return;
                }
                WriteLine(HubLogLevel.Debug, "Closing connection... ");
                if (_connection.State != Microsoft.AspNet.SignalR.Client.ConnectionState.Disconnected)
                {
                    _connection.Stop();
                }

                int counter = 0;
                while (_connection.State != Microsoft.AspNet.SignalR.Client.ConnectionState.Disconnected)
                {
                    System.Threading.Thread.Sleep(_proxyParams.WaitInMsBeforeNextAttempt);
                    if ((++counter) > _proxyParams.AttemptsCount)
                    {
                        WriteLine(HubLogLevel.Fatal, "Could not close hub channel");
                        throw new HubException("Could not close hub channel");
                    }
                }

                _connectionEventsHandler.UnSubscribeConnectionEvents(_connection);
                _connection = null;
                _hubProxy = null;
                WriteLine(HubLogLevel.Info, "Connection is closed.");
            }
        }


        /// <summary>
        /// The current connection state.
        /// </summary>
        public HubConnectionState State
        {
            // Connection states without a counterpart here, including Disconnected, map to
            // Disconnected.
            get
            {
                if (_connection == null)
                {
                    return HubConnectionState.Disconnected;
                }
                switch (_connection.State)
                {
                    case Microsoft.AspNet.SignalR.Client.ConnectionState.Connected:
                        return HubConnectionState.Connected;
                    case Microsoft.AspNet.SignalR.Client.ConnectionState.Connecting:
                        return HubConnectionState.Connecting;
                    case Microsoft.AspNet.SignalR.Client.ConnectionState.Reconnecting:
                        return HubConnectionState.Reconnecting;
                    default:
                        return HubConnectionState.Disconnected;
                }
            }
        }



        /// <summary>
        /// Called outside hub proxy class. Brings the connection state to connected.
        /// AutoOpenConnection is ignored.
        /// </summary>
        public void OpenHubConnection()
        {
            WriteLine(HubLogLevel.Debug, "Openning connection ... ");
            // A new connection is built only when either reference is missing; otherwise the
            // existing one is started again. Event handlers are attached and cookies set before
            // the first Start.
            if (_connection == null || _hubProxy == null)
            {
                if (_hubProxy == null && _connection != null)
                {
                    WriteLine(HubLogLevel.Warn, "Connection is initialized when hub proxy is not.");
                }

                _hubProxy = null;
                _connection = null;

                var conn = new Microsoft.AspNet.SignalR.Client.HubConnection(_hubUrl);

                _connectionEventsHandler.SubscribeConnectionEvents(conn);

                conn.CookieContainer = RefreshCookies();

                var proxy = conn.CreateHubProxy(_hubName);

                _hubProxy = proxy;

                _connection = conn;

                // Raised once the objects exist but before Start, so handlers cannot assume the
                // connection is up.
                if (this.OnHubConnectionOpened != null)
                {
                    this.OnHubConnectionOpened(this);
                }
            }

            // A start timeout throws and leaves both references null; a faulted start surfaces as
            // AggregateException from Task.Wait.
            OpenConnectionInternal(_proxyParams.WaitForOpenInMs);

            _initialConnectionId = _connection.ConnectionId;

            WriteLine(HubLogLevel.Info, "Connection is opened. ");
        }

        /// <summary>
        /// Asks the provider for login cookies for the hub URL and login path. Any failure other
        /// than HubLoginException is wrapped in one, and fewer than two cookies also counts as a
        /// login failure. Only cookie names go to the log.
        /// </summary>
        private System.Net.CookieContainer RefreshCookies()
        {
            var res = new System.Net.CookieContainer();
            List<System.Net.Cookie> cookies;
            try
            {
                cookies = _cookiesProvider.GetNewCookies(_hubUrl, _loginPath);
            }
            catch (HubLoginException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new HubLoginException("Cannot get auth cookies", ex);
            }

            if (cookies == null || cookies.Count < 2)
            {
                throw new HubLoginException("Server has not provided auth and sesion cookies.");
            }

            var truncatedCookiesNames = cookies.Select(c => (c == null || c.Name == null ? string.Empty : c.Name.TruncateLongString(20)));
            var xx = string.Join(",", truncatedCookiesNames);
            WriteLine(HubLogLevel.Debug, "Cookies are set to: {0}", xx);

            foreach (var cookie in cookies)
            {
                res.Add(cookie);
            }

            return res;
        }

        /// <summary>
        /// Starts the connection and waits up to timeoutMs; nothing cancels the fresh token source
        /// before the wait ends, so the wait stops at completion or at the timeout. On timeout the
        /// connection is closed with errors logged, both references are cleared even if closing
        /// failed, and HubConnectionTimeoutException is thrown.
        /// </summary>
        private void OpenConnectionInternal(int timeoutMs)
        {
            lock (_candy)
            {
                System.Threading.CancellationTokenSource cts;
                var t = _connection.Start();
                cts = new System.Threading.CancellationTokenSource();
                if (!t.Wait(timeoutMs, cts.Token))
                {
                    WriteLine(HubLogLevel.Warn, "Connection timeout. Releasing connection ... ");
                    try
                    {
                        cts.Cancel(false);
                        CloseHubConnection();
                    }
                    catch (Exception ex)
                    {
                        this.WriteLine(HubLogLevel.Fatal, "Error on releasing timeouted connection. {0}", ex);
                    }
                    _connection = null;
                    _hubProxy = null;
                    _initialConnectionId = "(error on initialization)";
                    throw new HubConnectionTimeoutException("Open connection failed to complete within provided timeout");
                }
            }
        }


        /// <summary>
        /// Same as Disconnect, so it may throw.
        /// </summary>
        public void Dispose()
        {
            this.Disconnect();
        }

        

        /// <summary>
        /// Each of three steps runs even if an earlier one failed: closing the connection,
        /// disposing all event subscriptions, and raising OnHubConnectionClosed. Errors are
        /// collected and only the first is thrown at the end. Afterwards On must be called again to
        /// receive events on a new connection.
        /// </summary>
        public void Disconnect()
        {
            var disposeErrors = new List<Exception>();
            try
            {
                CloseHubConnection();
            }
            catch (Exception ex)
            {
                // A failed close still drops the references so the next open builds a new
                // connection.
                _connection = null;
                _hubProxy = null;
                disposeErrors.Add(new HubException("Could not close hub properly due to error.", ex));
                WriteLine(HubLogLevel.Fatal, "Could not close hub properly due to error. ", ex);
            }

            lock (_eventHandlers)
            {
                foreach (var subscr in _eventHandlers)
                {
                    try
                    {
                        subscr.Dispose();
                    }
                    catch (Exception ex)
                    {
                        disposeErrors.Add(new HubException("Could not release propely hub event handler due to error.", ex));
                        WriteLine(HubLogLevel.Fatal, "Could not release propely hub event handler due to error. {0}", ex);
                    }
                }
                _eventHandlers.Clear();
            }

            try
            {
                if (this.OnHubConnectionClosed != null)
                {
                    this.OnHubConnectionClosed(this);
                }
            }
            catch (Exception ex)
            {
                disposeErrors.Add(new HubException("Error in OnDisposed event handler", ex));
                WriteLine(HubLogLevel.Error, "Error in OnDisposed event handler. {0}", ex);
            }

            if (disposeErrors.Any())
            {
                throw disposeErrors.First();
            }
        }

        /// <summary>
        /// Subscriptions made through On, disposed and cleared by Disconnect; the list itself
        /// serves as their lock.
        /// </summary>
        private System.Collections.Generic.List<IDisposable> _eventHandlers = new List<IDisposable>();


        /// <summary>
        /// The enum member's name is the hub method name. _hubProxy exists only after
        /// OpenHubConnection, which ExecMethodSync ensures before each call.
        /// </summary>
        protected Task<T> Invoke<T>(CM method, params object[] args)
        {
            return _hubProxy.Invoke<T>(method.ToString(), args);
        }


        protected Task Invoke(CM method, params object[] args)
        {
            return _hubProxy.Invoke(method.ToString(), args);
        }

        protected Newtonsoft.Json.JsonSerializer JsonSerializer
        {
            get
            {
                return _hubProxy.JsonSerializer;
            }
        }

        /// <summary>
        /// Unlike On, the returned Subscription is not tracked in _eventHandlers, so Disconnect
        /// does not release it.
        /// </summary>
        protected Subscription Subscribe(CE eventName)
        {
            return _hubProxy.Subscribe(eventName.ToString());
        }

        /// <summary>
        /// Registers on the current hub proxy and keeps the returned handle so Disconnect can
        /// dispose it.
        /// </summary>
        protected void On<T>(CE @event, Action<T> onEvent)
        {
            var subscr = Microsoft.AspNet.SignalR.Client.HubProxyExtensions.On<T>(_hubProxy, @event.ToString(), onEvent);
            lock (_eventHandlers)
            {
                _eventHandlers.Add(subscr);
            }
        }

        protected void On(CE @event, Action onEvent)
        {
            var subscr = Microsoft.AspNet.SignalR.Client.HubProxyExtensions.On(_hubProxy, @event.ToString(), onEvent);
            lock (_eventHandlers)
            {
                _eventHandlers.Add(subscr);
            }
        }

        /// <summary>
        /// Reads and writes named state values on the underlying hub proxy.
        /// </summary>
        protected Newtonsoft.Json.Linq.JToken this[string name]
        {
            get
            {
                return _hubProxy[name];
            }
            set
            {
                _hubProxy[name] = value;
            }
        }
    }
}

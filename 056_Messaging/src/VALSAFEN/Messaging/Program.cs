/*
 * Runs a windowless background process that polls a server for messages to show the user in a
 * popup. After the logging, database and web setup, it stops unless messaging is enabled in the
 * build settings and the app is not in silent mode. A named mutex keeps a second copy from going
 * further. A background task checks whether the last login may use messaging and exits the app if
 * not. A thread-pool timer asks the server for a message and shows it in MessagePopupForm.
 * ReceivedMessages keeps the IDs of shown messages as an XML file, and the server receives them
 * with each request.
 */
using Operations.Logger;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Init;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Tools;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Contracts.Pelnotia.ClientMessaging;
using VALSAFEN.SharedContext;
using DorbeVex.Client.Library.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Serialization;
using VALSAFEN.Client.Core.Logging.CrashReport;
using Operations;

namespace VALSAFEN.Messaging
{
    // ReSharper disable once ClassNeverInstantiated.Global
    /// <summary>
    /// Класс для формирования и запуска окна уведомления
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Отображать все сообщения или только новые
        /// </summary>
        private static bool _isClearMessageHistory = false;

        /// <summary>
        /// Дать знать что запущено второе приложение
        /// </summary>
        private static bool _isIncludedEnableAppl = false;

        /// <summary>
        /// Частота проверки сообщений на сервере
        /// </summary>
        private static long _frequencyCheck = Convert.ToInt64(TimeSpan.FromHours(2).TotalMilliseconds); //2 часа по умолчанию

        /// <summary>
        /// Таймер для периодического запроса сообщений
        /// </summary>
        private static System.Threading.Timer _timerMessageCheck = null;

        /// <summary>
        /// Мьютекс для проверки запущеного приложения
        /// </summary>
        private static Mutex _mutex;

        /// <summary>
        /// Полученные сообщения
        /// </summary>
        public static readonly ReceivedMessages MessageHistory = ReceivedMessages.Instance;

        /// <summary>
        /// Репозиторий пользователя
        /// </summary>
        private static IAccountRepository _accountsRep;

        /// <summary>
        /// Событие завершения работы
        /// </summary>
        public static readonly ManualResetEvent ExitSignal = new ManualResetEvent(false);

        /// <summary>
        /// Форма для отображения сообщений
        /// </summary>
        private static MessagePopupForm _formMessage;

        /// <summary>
        /// Starts as the "Messaging" file log from the static constructor. Main replaces it with a
        /// per-class log once Bootstrapper.SetupLogger has run.
        /// </summary>
        private static ILog _nlog;

        // ReSharper disable once UnusedMethodReturnValue.Local
        static Program()
        {
            // The static constructor runs before Main, so a logger exists from the start. The
            // field initializers, including MessageHistory, which loads ReceivedMessages from
            // disk, run before this body.
            _nlog = Context.I.LogManager.GetFileLog(@"Messaging");
            Design.Mode = false;
        }

        /// <summary>
        /// When this returns true, GetMessage sends null instead of the history of seen message
        /// IDs.
        /// </summary>
        public static bool GetMessagesDisabled() => _isClearMessageHistory;

        public static void SetMessagesDisabled(bool isClearMessageHistory) => _isClearMessageHistory = isClearMessageHistory;

        /// <summary>
        /// Получения сигнала - второе приложение запущено
        /// </summary>
        private static bool GetIsIncludedEnableAppl() => _isIncludedEnableAppl;

        /// <summary>
        /// Передать сигнал
        /// </summary>
        private static void SetIsIncludedEnableAppl(bool isIncludedEnableAppl) => _isIncludedEnableAppl = isIncludedEnableAppl;

        /// <summary>
        /// Логгер
        /// </summary>
        internal static ILog GetLogger()
        {
            // Returns whatever _nlog holds at call time, so callers see the logger that SetLogger
            // set later.
            return _nlog;
        }

        /// <summary>
        /// Назначить логгер
        /// </summary>
        private static void SetLogger(ILog logger) => _nlog = logger;

        /// <summary>
        /// Точка входа основного приложения
        /// </summary>
        /// <param name="args">the command line arguments</param>
        // ReSharper disable once UnusedMember.Local
        [STAThread]
        private static void Main(string[] args)
        {
            Design.Mode = false;
            Operations.Operation.Settings = new OperationsSettingsVALSAFEN();
            // The logger is passed as a lambda, so AppWorkingOperation gets the current logger
            // each time rather than the one present now.
            using (Operations.AppWorkingOperation aw = new Operations.AppWorkingOperation(() => { return GetLogger(); }))
            {
                #region Обработка ошибок

                // Добавление необработанных ошибок в мой обработчик исключений
                Application.ThreadException += Application_ThreadException;
                // Exceptions on non-UI threads are logged as fatal and end the app, like UI-thread
                // exceptions.
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

                // ExitSignal is set on every path that ends the message loop, so other threads can
                // wait on it to learn of shutdown.
                Application.ApplicationExit += (sender, e) => { ExitSignal.Set(); };

                #endregion

                //Назначение прокси с проверкой наличия интернета
                InternetSettings.Instance.ApplyProxy();

                Bootstrapper.SetupLogger(null); //Используем стандартный сбор данных
                // GetCurrentMethod()?.DeclaringType here is Program, so the replacement log is
                // named after this class.
                SetLogger(Context.I.LogManager.GetLog(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType)); //логирование для текущего класса

                // For example, a WriteStatisticsEveryMinutes of 5 gives a five-minute statistics
                // period.
                aw.SetLogStatisticsPeriod(TimeSpan.FromMinutes(Config.Instance.WriteStatisticsEveryMinutes));
                aw.Publish();

                // The database and web setup must come before the account repository and the
                // service calls that use WS.Init.
                Bootstrapper.SetupDatabase(null);
                Bootstrapper.SetupWeb();

                // These early returns come before the mutex is created, so in such runs no
                // instance check, timer or form is set up.
                if (!VALSAFEN.Client.Core.Settings.BuildSettings.UseMessaging || Global.IsSilentMode) return;

                //Выставить параметры задачи
                SetIsIncludedEnableAppl(args.Any(@do => @do.Equals(@"silent", StringComparison.InvariantCultureIgnoreCase)));
                // IsAlreadyRunning keeps its mutex in a static field, so the name stays held for
                // as long as this process runs.
                if (IsAlreadyRunning())
                {
                    if (GetIsIncludedEnableAppl()) MessageBox.Show(Resources.AnotherApplicationInstanceRunning);
                    return;
                }

                // GetMessage needs this repository to read the last backup time, so it must be
                // created before the timer can fire.
                _accountsRep = new AccountRepository(DB.Config());
                // The account check runs on a pool task, so startup does not wait on the network
                // call.
                Task.Factory.StartNew(async () => await CheckAccountUseServices());

                // The first tick comes after 60,000 ms. Later ticks come every _frequencyCheck,
                // which defaults to 7,200,000 ms (two hours). CheckForMessages uses both this
                // timer field and _formMessage.
                _timerMessageCheck = new System.Threading.Timer(CheckForMessages, null, 60000, _frequencyCheck);

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                // The form is not passed to Application.Run. Its Load handler runs only when the
                // form is first loaded.
                _formMessage = new MessagePopupForm();

                _formMessage.Load += (o, e) =>
                {
                    if (GetIsIncludedEnableAppl())
                    {
                        // AlertForm runs its own message loop on a separate thread. The text shows
                        // the check interval in readable form, for example two hours for 7,200,000
                        // ms.
                        Thread threadLoading = new Thread(() => Application.Run(new AlertForm(string.Format(Resources.ProtectFullVersionUntilTemplate, TimeSpanExtensions.ToReadableString(TimeSpan.FromMilliseconds(_frequencyCheck))))))
                        {
                            // As a background thread it does not keep the process alive once the
                            // main loop ends.
                            IsBackground = true
                        };
                        threadLoading.Start();
                    }
                };

                // With no form, this loop runs until Application.Exit is called by the account
                // check or an exception handler.
                Application.Run();
            }
        }
        private async static Task CheckAccountUseServices()
        {
            // The loop repeats only after an exception. A completed check returns whether the
            // account is enabled or not.
            while (true)
            {
                try
                {
                    //Проверка работоспособнсоти аккаунта
                    if (!CheckAccountUseServices(Config.Instance.LastLogin))
                    {
                        var message = @"AppUse:false UserName:" + Config.Instance.LastLogin;
                        GetLogger().Warn(message);
                        // Exiting raises ApplicationExit, which sets ExitSignal and ends the
                        // message loop started in Main.
                        Application.Exit();
                    }
                    return;
                }
                catch (Exception ex)
                {
                    // Failed checks are retried every 60,000 ms with no limit on the number of
                    // tries.
                    int nextCheck = 60000;
                    GetLogger().Error(ex, @"Error on Check AccountUse; nextCheck = {0}", nextCheck);

                    if (nextCheck > 0)
                        await Task.Delay(nextCheck);
                }
            }
        }

        /// <summary>
        /// Проверка возможности получения сообщений для пользователя
        /// </summary>
        /// <param name="userName">Логин пользователя</param>
        /// <returns>Доступ есть</returns>
        private static bool CheckAccountUseServices(string userName)
        {
            // Each call opens and disposes its own service client, so no channel is shared between
            // the timer and the account task.
            using (var pelnotiaWM = WS.Init<IClientMessagingService>())
            {
                // The request carries the login, the machine name and the local time, with
                // EncryptPassword sent as an empty string.
                return pelnotiaWM.Channel.IsMessagingEnabled(new IsMessagingEnabledRequest
                {
                    ClientTime = DateTime.Now,
                    SystemName = Environment.MachineName,
                    UserName = userName,
                    EncryptPassword = String.Empty
                }).IsEnabled;
            }
        }

        /// <summary>
        /// Получение текста сообщения
        /// </summary>
        /// <param name="userName">Логин пользователя для которого выполняется проверка</param>
        /// <returns>Сообщение</returns>
        private static GetMessageResult GetMessage(string userName)
        {
            using (var pelnotiaWM = WS.Init<IClientMessagingService>())
            {
                // LastBackupDate stays null when the repository has no stored account for this
                // login.
                DateTime? lastBackupDate = null;
                var account = _accountsRep.Load(userName);
                if (account != null)
                    lastBackupDate = account.LastBackupTime;

                // LastMessages is either null or the whole ID-to-time dictionary. The other fields
                // are statistics read from Config at call time.
                return pelnotiaWM.Channel.GetMessage(new GetMessageRequest
                {
                    ClientTime = DateTime.Now,
                    LastMessages = GetMessagesDisabled() ? null : MessageHistory, //отправляю ИД уже просмотренных сообщений
                    SystemName = Environment.MachineName,
                    UserName = userName,
                    EncryptPassword = String.Empty,
                    LastBackupDate = lastBackupDate,
                    BackupSetFilesSize = Config.Instance.BackupSetFilesSize,
                    BackupSetFilesCount = Config.Instance.BackupSetFilesCount,
                    ScannedFilesSize = Config.Instance.ScannedFilesSize,
                    ScannedFilesCount = Config.Instance.ScannedFilesCount,
                    ProtectedFilesSize = Config.Instance.ProtectedFilesSize,
                    ProtectedFilesCount = Config.Instance.ProtectedFilesCount,
                });
            }
        }

        /// <summary>
        /// Сохранение ИД сообщения
        /// </summary>
        /// <param name="messageInfo">Что сохраняем</param>
        public static void RecordMessage(GetMessageResult messageInfo)
        {
            GetLogger().Debug(string.Format("MessageId = {0}", messageInfo.MessageId));
            // Removing before adding means a message recorded again gets a fresh timestamp instead
            // of an error for a duplicate key.
            if (MessageHistory.ContainsKey(messageInfo.MessageId))
            {
                MessageHistory.Remove(messageInfo.MessageId);
            }
            MessageHistory.Add(messageInfo.MessageId, DateTime.Now);
            // Every call rewrites the whole history file.
            MessageHistory.Save();
        }

        /// <summary>
        /// Обработчик исключений в рабочем потоке
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                Exception ex = (Exception)e.ExceptionObject;
                _nlog.Fatal(ex, @"Ошибка в работе приложения");
            }
            finally
            {
                // In finally, so the app exits even if logging the exception throws.
                Application.Exit();
            }
        }

        /// <summary>
        /// Обработчик исключений в потоке интерфейса
        /// </summary>
        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            try
            {
                Exception ex = e.Exception;
                _nlog.Fatal(ex, @"Ошибка в работе приложения");
            }
            finally
            {
                Application.Exit();
            }
        }

        /// <summary>
        /// Проверка, а вдруг у пользователя запущено второе приложение
        /// </summary>
        /// <returns>Запущено</returns>
        private static bool IsAlreadyRunning()
        {
            // The mutex is never acquired. isNew is true only if this call created the name. The
            // Global\ prefix puts the name in the machine-wide kernel namespace, so copies in
            // other sessions see it too.
            _mutex = new Mutex(false, @"Global\{088C9A7C-36BD-4be9-BE43-B7E9BB2463CF}", out var isNew);
            return !isNew;
        }

        #region Timer

        /// <summary>
        /// Таймер проверки сообщений
        /// </summary>
        /// <param name="state">параметр таймера</param>
        // ReSharper disable once RedundantAssignment
        public static void CheckForMessages(object state)
        {
            _nlog.Debug(@"Сheck whiteMail");
            // This return comes before the timer is stopped, so in a non-interactive session the
            // timer keeps its schedule and simply skips each tick.
            if (!Environment.UserInteractive)
            {
                _nlog.Warn(@"Подсистема пользовательских интерфейсов не предусмотрена");
                return;
            }

            // -1 is Timeout.Infinite for both due time and period, which stops further ticks while
            // the server call is in progress.
            _timerMessageCheck.Change(-1, -1);
            //выключаем таймер чтоб он не срабатывал раньше чем завершится проверка сообщений

            try
            {
                // With no logins configured, the method returns, and the finally block still
                // restarts the timer.
                if (VALSAFEN.Client.Core.Settings.Config.Instance.Logins.Count == 0)
                {
                    _nlog.Info(@"Не задана учетная запись. Учетная запись обязательна для проверки сообщений");
                    return;
                }
                var userName = VALSAFEN.Client.Core.Settings.Config.Instance.LastLogin;
                // A message already on screen is not replaced. Polling is skipped until the form
                // is no longer shown.
                if (!_formMessage.IsShown() && !string.IsNullOrEmpty(userName))
                {
                    AlertForm.SetUserNameWhiteMail(userName);
                    _nlog.Debug(String.Format("start GetNewMessage for User {0}", userName));
                    GetMessageResult message = GetMessage(userName);
                    // A null result means there is nothing to show, and this tick ends.
                    if (message == null)
                    {
                        _nlog.Info(@"third party call from GetNewMessage for User {0}", userName);
                        return;
                    }
                    _nlog.Info("message {0} for User {1}", userName, message.MessageId, message.MessageUrl);
                    // Zero or negative values keep the current interval. For example, 24 becomes
                    // 24 × 3,600,000 = 86,400,000 ms. The cast to long comes before the
                    // multiplications, so the product is computed in 64 bits.
                    if (message.CheckFrequencyInHours > 0)
                    {
                        _nlog.Debug(String.Format("received CheckFrequencyInHours {0}", message.CheckFrequencyInHours));
                        _frequencyCheck = (long)message.CheckFrequencyInHours * 60 * 60 * 1000;
                    }
                    _nlog.Debug(@"invoke ViewMessage");
                    _formMessage.ShowMessage(message);
                }
                else
                {
                    _nlog.Debug(@"exit invoke ViewMessage");
                }
                return;
            }
            catch (System.Exception ex)
            {
                _nlog.Error(ex);
                return;
            }
            finally
            {
                // The restart runs on every path after the stop above, including errors. Due time
                // and period both take the possibly updated frequency, which applies from the next
                // tick.
                _timerMessageCheck.Change(_frequencyCheck, _frequencyCheck);
                _nlog.Debug(@"finish GetNewMessage frequencyCheck = {0}", TimeSpanExtensions.ToReadableString(TimeSpan.FromMilliseconds(_frequencyCheck)));
            }
        }

        #endregion
    }
    /// <summary>
    /// Maps each shown message ID to the local time it was recorded. One shared instance is loaded
    /// from and saved to a single XML file.
    /// </summary>
    public class ReceivedMessages : DorbeVex.Common.SerializableDictionary<int, DateTime>
    {
        private static ReceivedMessages _instance;
        private ReceivedMessages() { }
        private static Object _locker = new Object();
        /// <summary>
        /// The file lives in the common application data folder, so all users on the machine share
        /// it.
        /// </summary>
        private static string _fileName = Path.Combine(ApplicationSettings.CommonApplicationDataFolder, @"ReceivedMessages.cfg");
        public static ReceivedMessages Instance
        {
            get
            {
                // The first access loads the file. Later accesses return the same object.
                if (_instance == null)
                {
                    _instance = GetInstance();
                }
                return _instance;
            }
        }

        private static ReceivedMessages GetInstance()
        {
            lock (_locker)
            {
                // A missing file, a deserialization error or a null result each produce an empty
                // dictionary, so callers never get null.
                if (File.Exists(_fileName))
                {
                    using (TextReader reader = new StreamReader(_fileName))
                    {
                        try
                        {
                            var xml = XmlSerializers.Get(typeof(ReceivedMessages));
                            var res = (ReceivedMessages)xml.Deserialize(reader);
                            if (res != null) 
                                return res;
                        }
                        catch (Exception) 
                        {
                            return new ReceivedMessages();
                        }
                    }
                }
                return new ReceivedMessages();
            }
        }

        /// <summary>
        /// Serializes Instance rather than this. It then grants the built-in Users group full
        /// access to the file so any local account can update it.
        /// </summary>
        public void Save()
        {
            if (string.IsNullOrEmpty(_fileName)) return;
            using (TextWriter recentFiles = new StreamWriter(_fileName))
            {
                try
                {
                    var xml = XmlSerializers.Get(typeof(ReceivedMessages));
                    xml.Serialize(recentFiles, Instance);
                }
                catch (Exception) { }
                finally
                {
                    recentFiles.Close();
                }
            }
            AccessControl.SetFullAccessToFile(_fileName, System.Security.Principal.WellKnownSidType.BuiltinUsersSid);
        }
    }
}

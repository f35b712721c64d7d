/*
 * Interactive test console for the agent SDK client: it connects, waits until the client reports a
 * connection, registers commands, then reads, splits and dispatches one line at a time. Every
 * service call goes through the shared _client and carries _identity, which signin sets and
 * signout clears, so most commands need signin first. The OBSI commands accumulate backup settings
 * in one shared creator that OBSI.Save turns into a request. ExecuteWithConsole wraps most calls
 * so that a failing request prints the exception type and message and the loop continues.
 * DumpPropertyValues turns responses into one-line text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Security.Principal;
using System.Text;
using System.Threading;
using DorbeVex.ObraLio.Contracts;
using VALSAFEN.SDK.Contracts;
using VALSAFEN.SDK.Contracts.DataContracts;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Recovery;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;
using VALSAFEN.SDK.Contracts.DataContracts.Responses;
using VALSAFEN.SDK.Tools.Creators;

namespace VALSAFEN.SDK.ConsoleApp
{
    class Program
    {
        /// <summary>
        /// Filled once by RegisterCommands before the read loop starts; the verb typed at the
        /// prompt is looked up here.
        /// </summary>
        private static readonly ConsoleCommandManager CommandManager = new ConsoleCommandManager();
        /// <summary>
        /// Created once in Main and shared by every command; the exit command disconnects it.
        /// </summary>
        private static INorvolorClient _client;
        /// <summary>
        /// Null until a successful signin and again after signout; requests built in the meantime
        /// are sent with a null Identity.
        /// </summary>
        private static IdentityContract _identity;
        /// <summary>
        /// Keeps included directories, files, network shares and exclusions across commands;
        /// OBSI.Save builds the settings from it.
        /// </summary>
        private static readonly OnlineBackupSettingsContractCreator ObsContractFiller = new OnlineBackupSettingsContractCreator();

        static void Main(string[] args)
        {
            // Prints the process name; RunOnlineBackupNow sends the same name as
            // CallingProcessName.
            Console.WriteLine(Process.GetCurrentProcess().ProcessName);

            // 120 columns is wider than the 115 that ConsoleCommand passes to Tools.Ident as
            // MaxLineWidth. Console.SetWindowSize throws if the size exceeds the largest window
            // the display allows.
            Console.SetWindowSize(120,50);

            // The first command-line argument replaces the default address of the agent's SDK
            // endpoint (054 Urls.SDKUrl: the named pipe unless the UploadAgentUrl setting names another).
            _client = args.Length > 0
                          ? new NorvolorClient(args[0], true)
                          : new NorvolorClient(Urls.SDKUrl, true);
            // Every line the client traces is followed by a fresh prompt, which keeps the cursor
            // after "> ".
            _client.Tracer = new ConsoleTraceListenerWithPrompt(PrintCommandLinePrompt);

            // Polls every 100 ms with no timeout; nothing below runs until the client reports a
            // connection.
            while (!_client.IsConnected)
            {
                Thread.Sleep(100);
            }
            // Registration must come before PrintHelp, which prints the help of the registered
            // commands.
            RegisterCommands();
            PrintHelp();
            // The loop has no exit condition of its own; the exit command ends the process through
            // Environment.Exit.
            while (true)
            {
                PrintCommandLinePrompt();
                // Leading and trailing spaces are dropped; a blank or whitespace-only line is
                // skipped and the prompt is printed again.
                var line = Console.ReadLine().Trim();
                if (!String.IsNullOrWhiteSpace(line))
                {
                    // The typed line replaces the startup arguments. The first token is the verb
                    // and the rest are the command's arguments, e.g. "si 1" runs signin with
                    // ["1"].
                    args = line.SplitCommandLine().ToArray();
                    // Lookup ignores case anyway; the lowercased form is what the error message
                    // shows.
                    var verb = args.First().ToLower();
                    // An unknown verb only prints a message and the loop continues.
                    if (!CommandManager.Execute(verb, args.Skip(1).ToArray()))
                        Console.WriteLine("Verb '{0}' is not a valid command.", verb);
                }
            }
        }

        private static void PrintCommandLinePrompt()
        {
            Console.WriteLine();
            Console.Write("> ");
        }

        private static void RegisterCommands()
        {
            // Also answers to "h" and "?"; arguments are ignored.
            CommandManager.Register("help", "Print Help", args => PrintHelp(), "h", "?");

            // With no arguments the first preset account is used. A single "1" or "2" picks
            // another preset, and any other single value keeps the first. Two arguments are login
            // and password; three or more fall back to the first preset.
            CommandManager.Register("signin",
                                    "[<login> <password>] - sign in user",
                                    args =>
                                        {
                                            var login = "tester.one@backup.example";
                                            var password = "<password>";
                                            // A single argument is read only as a preset index.
                                            if (args.Length == 1)
                                            {
                                                switch (args[0])
                                                {
                                                    case "0":
                                                        break;
                                                    case "1":
                                                        login = "tester.two@backup.example";
                                                        password = "<password>";
                                                        break;
                                                    case "2":
                                                        login = "tester.three@backup.example";
                                                        password = "<password>";
                                                        break;
                                                }
                                            }
                                            else if (args.Length == 2)
                                            {
                                                login = args[0];
                                                password = args[1];
                                            }
                                            // Not wrapped in ExecuteWithConsole because SignIn
                                            // catches and prints its own exceptions.
                                            SignIn(login, password);

                                        }, "si");

            // SignOut only prints a notice when nobody is signed in.
            CommandManager.Register("signout","sign out user",args=>ExecuteWithConsole(SignOut));

            CommandManager.Register("getaccountinfo", "[refresh] get information about current user account(you need execute signin before running this command).\r\n[refresh] argument - ask cloud for new accountinfo state."
                                    , args =>
                                          {
                                              // Refresh is true only for exactly one argument
                                              // equal to "refresh" in any case; "gai refresh now"
                                              // gives false.
                                              var refresh = (args.Length==1 && args[0].ToLower()=="refresh");
                                              ExecuteWithConsole(GetAccountInfo, refresh);
                                          }, "accountinfo", "gai");
            CommandManager.Register("getusersettings", "get user settings", args => ExecuteWithConsole(GetUserSettings), "usersettings", "gus");
            // Each run subscribes again and adds another set of job event handlers.
            CommandManager.Register("callback", "test callback (you need execute signin before running this command)", args => ExecuteWithConsole(TestCallback), "cb");
            // refreshrecoveryinfo ignores arguments and sends only the identity.
            CommandManager.Register("refreshrecoveryinfo", "test refreshrecoveryinfo (you need execute signin before running this command)", args => ExecuteWithConsole(RunRefreshRecoveryInfoJob), "rri");
            // The description holds a JSON sample that nothing parses; the action ignores its
            // arguments and sends one fixed request.
            CommandManager.Register("recover", @"{""ConflictResolution"":1,""IncludePath"":false,""Items"":[{""__type"":""RecoveryFileContract:#VALSAFEN.SDK.Contracts.DataContracts.Recovery"",""Path"":""MACHINE01\BareMetal\MACHINE01\.map"",""FileVersion"":null}],""PassPhrase"":null,""RestoreDestination"":""D:\restore\""}", args =>
                                                                                                                                                                                                                                                                        {
                                                                                                                                                                                                                                                                            // Built at call time, so it carries whatever
                                                                                                                                                                                                                                                                            // _identity holds then, with KeepAll conflict
                                                                                                                                                                                                                                                                            // resolution and a directory plus a file under it.
                                                                                                                                                                                                                                                                            var recoveryJobContract =
                                                                                                                                                                                                                                                                                new RunRecoveryJobRequest
                                                                                                                                                                                                                                                                                    {
                                                                                                                                                                                                                                                                                        Identity = _identity,
                                                                                                                                                                                                                                                                                        IncludePath = false,
                                                                                                                                                                                                                                                                                        ConflictResolution = ConflictResolutionContract.KeepAll,
                                                                                                                                                                                                                                                                                        RestoreDestination = @"D:\restore\",
                                                                                                                                                                                                                                                                                        Items = new RecoveryItemContract[]
                                                                                                                                                                                                                                                                                                    {
                                                                                                                                                                                                                                                                                                        new RecoveryDirectoryContract
                                                                                                                                                                                                                                                                                                            {
                                                                                                                                                                                                                                                                                                                Path =
                                                                                                                                                                                                                                                                                                                    @"MACHINE01\BareMetal\MACHINE01"
                                                                                                                                                                                                                                                                                                            },
                                                                                                                                                                                                                                                                                                        new RecoveryFileContract
                                                                                                                                                                                                                                                                                                            {
                                                                                                                                                                                                                                                                                                                Path =
                                                                                                                                                                                                                                                                                                                    @"MACHINE01\BareMetal\MACHINE01\.map"
                                                                                                                                                                                                                                                                                                            }
                                                                                                                                                                                                                                                                                                    }
                                                                                                                                                                                                                                                                                    };
                                                                                                                                                                                                                                                                            ExecuteWithConsole(()=>RunRecoveryJob(recoveryJobContract));
                                                                                                                                                                                                                                                                        });
            CommandManager.Register("getjobs", "get running or pending jobs", args => ExecuteWithConsole(TestGetJobs), "gj");
            // Runs three steps in a fixed order with the first preset account. A failed signin is
            // only printed, so the callback and refresh steps still run with the previous
            // identity.
            CommandManager.Register("endtoend", "signs in, subscribes for callback and runs refreshrecoveryinfo", args =>
                                                                                                                      {
                                                                                                                          SignIn("tester.one@backup.example", "<password>");
                                                                                                                          ExecuteWithConsole(TestCallback);
                                                                                                                          ExecuteWithConsole(RunRefreshRecoveryInfoJob);
                                                                                                                          
                                                                                                                      }, "ete");
            // Path and filter are both optional; with neither, the request is sent with a null
            // Path and a null Filter.
            CommandManager.Register("getrecoveryitems", "[<Path> <RecoveryFilter: JSON string>] - gets items to be restored\r\nsample: getrecoveryitems \"MainPC\\C:\" {\"PathFilter\": \".jpg \"}", args =>
                                                                         {
                                                                             string path = null;
                                                                             RecoveryFilterContract filter = null;
                                                                             if (args.Length > 0)
                                                                             {
                                                                                 try
                                                                                     {
                                                                                         // Any double quotes left at either end of the first
                                                                                         // argument are removed before it is used as the
                                                                                         // path.
                                                                                         path = args[0].Trim('"');
                                                                                     }
                                                                                 catch (Exception)
                                                                                     {
                                                                                         Console.WriteLine(
                                                                                             "Unable to parse path, should be a string wrapped in \"");
                                                                                         return;
                                                                                     }
                                                                             }
                                                                             // A second token starts the JSON filter; with only a
                                                                             // path the filter stays null.
                                                                             if (args.Length > 1)
                                                                             {

                                                                                 // Joins the remaining tokens with no separator, so
                                                                                 // JSON split across several tokens is rejoined
                                                                                 // without the whitespace between them, e.g. tokens
                                                                                 // {"a": and 1} give {"a":1}.
                                                                                 var json = string.Join("", args.Skip(1));
                                                                                 var serializer = new DataContractJsonSerializer(typeof(RecoveryFilterContract));

                                                                                 // ReadObject reads from a stream, so the joined text
                                                                                 // is encoded into a memory stream first; the stream
                                                                                 // is disposed after the single read.
                                                                                 using (var ms = new MemoryStream(Encoding.Default.GetBytes(json)))
                                                                                     filter = (RecoveryFilterContract)serializer.ReadObject(ms);
                                                                             }
                                                                             ExecuteWithConsole(() => GetRecoveryItems(path, filter));
                                                                         }, "gri");
            // Disconnects from the agent when connected, then ends the process.
            CommandManager.Register("exit", "will terminate this console", args => { if (_client.IsConnected) _client.Disconnect(); Environment.Exit(0); }, "quit");

            //OnlineBackupSettings
            CommandManager.Register("OBSI.Clear", "Create an instance of backupsettings for prepare a request for saving",args =>
                                                                                                                       {
                                                                                                                           ObsContractFiller.Clear();
                                                                                                                           Console.WriteLine("Clear of current instance of settings completed");
                                                                                                                       },"obsic");
            // The OBSI add and exclude commands only pass their arguments to ObsContractFiller;
            // only OBSI.Save sends a request through _client.
            CommandManager.Register("OBSI.AddDir", "<DirPath> [DirPath]... Add directory to OnlineBackupSettingsInstance before saving", OnlineBackupSettingsAddDirs, "obsiad");
            CommandManager.Register("OBSI.AddFile", "<FilePath> [FilePath]... Add file to OnlineBackupSettingsInstance before saving", OnlineBackupSettingsAddFiles, "obsiaf");
            // Takes at least two arguments; the third, a password, is optional.
            CommandManager.Register("OBSI.AddNetShare", "<RemoteName> <WindowsUserName> [WindowsUserPassword]\r\nAdd network share to OnlineBackupSettingsInstance before saving.", OnlineBackupSettingsAddNetworkShare, "obsians");
            CommandManager.Register("OBSI.Exclude", "<Path> [Path]... Add excluded file/directory to OnlineBackupSettingsInstance before saving", OnlineBackupSettingsExclude, "obsie");
            CommandManager.Register("OBSI.Save", "Save prepared OnlineBackupSettings Instance on the server with reseting of existing settings.", OnlineBackupSettingsSave, "obsis");
            // OBS.Get asks the client for the stored settings; it does not read ObsContractFiller.
            CommandManager.Register("OBS.Get", "get information about backupset settings for current user account", args=>ExecuteWithConsole(RunGetOnlineBackupSettings),"obsg");

            // Neither of these two commands reads its arguments.
            CommandManager.Register("OB.RunNow", "Run OnlineBackup Now", args => RunOnlineBackupNow(), "obrun");
            CommandManager.Register("OB.Remove", "Remove OnlineBackupSettings", agrs => RemoveOnlineBackupSettings(), "obr");
        }

        private static void RemoveOnlineBackupSettings()
        {
            ExecuteWithConsole(() =>
            {
                // Only the identity is sent; the whole response is printed through
                // DumpPropertyValues.
                var removeOnlineBackupSettingsResponse = _client.RemoveOnlineBackupSettings(new RemoveOnlineBackupSettingsRequest()
                    {
                        Identity = _identity,
                    });
                Console.WriteLine(DumpPropertyValues(removeOnlineBackupSettingsResponse));
            });
        }

        private static void RunOnlineBackupNow()
        {
            ExecuteWithConsole(() =>
                                   {
                                       string userName;
                                       using (var windowsIdentity = WindowsIdentity.GetCurrent())
                                       {
                                           userName = windowsIdentity.Name;
                                       }
                                       // The request names the signed-in SDK identity, the Windows
                                       // account running this console and its process name.
                                       var responce = _client.RunOnlineBackupJob(new RunOnlineBackupJobRequest
                                           {
                                               Identity = _identity,
                                               WindowsUser = userName,
                                               CallingProcessName =
                                                   Process.GetCurrentProcess().ProcessName
                                           });
                                       Console.WriteLine(DumpPropertyValues(responce));
                                   });
        }

        private static void OnlineBackupSettingsAddFiles(string[] paths)
        {
            // With no paths nothing is added and a message is printed.
            if (!paths.Any())
            {
                Console.WriteLine("At least one file path is required in arguments");
                return;
            }
            foreach (var path in paths)
            {
                // Each path is echoed before it is handed to ObsContractFiller; existence is not
                // checked here.
                Console.WriteLine("Include file '{0}'",path);
                ObsContractFiller.AddFile(path);
            }
        }

        private static void OnlineBackupSettingsAddDirs(string[] paths)
        {
            if (!paths.Any())
            {
                Console.WriteLine("At least one directory path is required in arguments");
                return;
            }
            // Paths are added one at a time, in the order typed.
            foreach (var path in paths)
            {
                Console.WriteLine("Include dir '{0}'",path);
                ObsContractFiller.AddDir(path);
            }
        }

        private static void OnlineBackupSettingsAddNetworkShare(string[] args)
        {
            // Fewer than two arguments prints this command's help entry, found through its alias
            // obsians, and adds nothing.
            if (args.Length<2)
            {
                Console.WriteLine(CommandManager.GetHelp("obsians"));
                return;
            }
            // Argument order is the remote name, then the Windows user name, then an optional
            // password.
            var remoteName = args[0];
            var windowsUserName = args[1];
            // A missing password becomes an empty string, not null.
            var windowsUserPassword = args.Length < 3 ? string.Empty : args[2];
            ObsContractFiller.AddNetworkShare(remoteName, windowsUserName, windowsUserPassword);
            // The password is shown as eight asterisks when given and as nothing when empty, so
            // the echo never reveals it.
            Console.WriteLine("NetworkShare was added to OBSI:\r\nRemoteName:{0}\r\nWindowsUser:{1}\r\nWindowsUserPassword:{2}", remoteName, windowsUserName, string.IsNullOrEmpty(windowsUserPassword) ? string.Empty : "********");
        }

        private static void OnlineBackupSettingsExclude(string[] paths)
        {
            if (!paths.Any())
            {
                Console.WriteLine("At least one path is required in arguments");
                return;
            }
            foreach (var path in paths)
            {
                Console.WriteLine("Excluding '{0}'",path);
                ObsContractFiller.Exclude(path);
            }
            
        }

        /// <summary>
        /// Arguments are ignored; the request sends whatever ObsContractFiller.Create builds from
        /// the earlier OBSI commands, together with the current identity.
        /// </summary>
        private static void OnlineBackupSettingsSave(string[] args)
        {
            ExecuteWithConsole(() =>
                                   {
                                       var responce = _client.SetOnlineBackupSettings(
                                           new SetOnlineBackupSettingsRequest
                                               {
                                                   Identity = _identity,
                                                   Settings = ObsContractFiller.Create()
                                               });
                                       Console.WriteLine(DumpPropertyValues(responce));
                                   });
        }

        private static void SignOut()
        {
            // Without a signed-in identity no request is sent.
            if (_identity == null)
            {
                Console.WriteLine("There are no signed in users...");
                return;
            }
            // _identity is cleared only after SignOut returns; if the call throws,
            // ExecuteWithConsole reports it and the identity stays set.
            _client.SignOut(new SignOutRequest{Identity = _identity});
            _identity = null;
            Console.WriteLine("SignOut was completed");
        }

        private static void SignIn(string login, string password)
        {
            // Every failure, including a rejected login, is caught here and printed; nothing
            // propagates to the caller.
            try
                {
                    Console.WriteLine("Trying to signing in as {0}", login);
                    var response = _client.SignIn(new SignInRequest
                                                      {
                                                          Credentials =
                                                              new CredentialsContract
                                                                  {
                                                                      Login = login, Password = password
                                                                  }
                                                      });
                    // _identity changes only once SignIn has returned, so an exception from the
                    // call keeps the previous identity.
                    _identity = response.Identity;
                    Console.WriteLine("Signed in as {0} with token {1}", login, _identity.SdkToken);
                }
            catch (Exception exception)
                {
                    Console.WriteLine("An exception occured on signin procedure\r\n{0}",exception.Message);
                }
        }

        private static void RunGetOnlineBackupSettings()
        {
            // Called through ExecuteWithConsole, which reports any failure of this request.
            var responce = _client.GetOnlineBackupSettings(new GetOnlineBackupSettingsRequest
                                                               {Identity = _identity});
            Console.WriteLine(DumpPropertyValues(responce));
        }

        private static void RunRefreshRecoveryInfoJob()
        {
            Console.WriteLine("Creating RunRefreshRecoveryInfoJob");

            var response = _client.RunRefreshRecoveryInfoJob(new RunRefreshRecoveryInfoJobRequest
                                                                 {Identity = _identity});
            Console.WriteLine("Created RunRefreshRecoveryInfoJob: {0}", DumpPropertyValues(response));
        }

        /// <summary>
        /// Takes the request already built by the recover command and prints the response.
        /// </summary>
        private static void RunRecoveryJob(RunRecoveryJobRequest recoveryJob)
        {
            Console.WriteLine("Creating RecoveryJob");

            var response = _client.RunRecoveryJob(recoveryJob);
            Console.WriteLine("Created RunRefreshRecoveryInfoJob: {0}", DumpPropertyValues(response));

        }

        private static void GetRecoveryItems(string path, RecoveryFilterContract filter)
        {
            // DumpPropertyValues returns an empty string for null, so with no arguments this
            // prints "GetRecoveryItems(path:, filter: )".
            Console.WriteLine("GetRecoveryItems(path:{0}, filter: {1})", path, DumpPropertyValues(filter));

            var response = _client.GetRecoveryItems(new GetRecoveryItemsRequest
                                                        {
                                                            Identity = _identity,
                                                            Filter = filter,
                                                            Path = path
                                                        });
                

            // Each returned item is dumped on its own line after the header.
            Console.WriteLine("GetRecoveryItems result:" + Environment.NewLine + "{0}",
                              string.Join(Environment.NewLine,
                                          response.Items.Select(item => DumpPropertyValues(item))));
        }

        private static void TestCallback()
        {
            // Subscribing happens first; the handlers are attached only if it returns without
            // throwing.
            _client.SubscribeCallback(new SubscribeCallbackRequest
                                          {Identity = _identity});
            // Each handler prints its notification and then the prompt, so typed input resumes
            // after the printed text.
            _client.JobStarted += statistics =>
                {
                    Console.WriteLine("Job Started: " + DumpPropertyValues(statistics));
                    // These handlers write straight to the console rather than through
                    // _client.Tracer, so they reprint the prompt themselves.
                    PrintCommandLinePrompt();
                };
            _client.JobProgress += statistics =>
                {
                    Console.WriteLine("Job Progress: " + DumpPropertyValues(statistics));
                    PrintCommandLinePrompt();
                };
            _client.JobCompleted += statistics =>
                {
                    Console.WriteLine("Job Completed: " + DumpPropertyValues(statistics));
                    PrintCommandLinePrompt();
                };

            _client.JobEvents += events =>
                {
                    Console.WriteLine("Job Events: " + DumpPropertyValues(events));
                    PrintCommandLinePrompt();
                };
        }

        private static void TestGetJobs()
        {

            var response = _client.GetJobSessions(new GetJobSessionsRequest
                                                                 { Identity = _identity });
            // The job sessions response is printed as text from ToXml, followed by a blank line.
            Console.WriteLine(response.ToXml());
            Console.WriteLine();
        }

        /// <summary>
        /// Prints two blank lines, then the help of every command in registration order, then one
        /// more blank line.
        /// </summary>
        private static void PrintHelp()
        {
            var sb = new StringBuilder();
            sb.AppendLine();
            sb.AppendLine();
            sb.AppendLine(CommandManager.GetHelp());
            sb.AppendLine();
            Console.WriteLine(sb);
        }

        private static void GetUserSettings()
        {
        }

        private static void GetAccountInfo(bool refresh=false)
        {
            var response = _client.GetAccountInfo(new GetAccountInfoRequest { Identity = _identity, Refresh = refresh});
            Console.WriteLine(response.ToXml());
            Console.WriteLine();
        }

        /// <summary>
        /// Builds a one-line description of an object from its readable public properties through
        /// reflection, joined by separator. Properties whose name contains "password" in any case
        /// are left out, e.g. Login "a", Password "b" and Count 3 give "Login='a', Count=3". Nested
        /// class values recurse as Name.[...], collections become Name=[...], and strings are
        /// quoted.
        /// </summary>
        public static string DumpPropertyValues(object instance, string separator=", ")
        {
            // Null gives an empty string, so a null element inside a collection shows as {}.
            if (instance == null) return string.Empty;
            var result = new List<string>();
            var props = instance.GetType().GetProperties();
            // GetProperties returns public properties only, so private state never appears in the
            // dump.
            foreach (var property in props)
            {
                // The match is a substring test after lowercasing, so WindowsUserPassword and
                // PassWord are both skipped along with their values.
                if (property.Name.ToLower().Contains("password"))
                    continue;
                // Write-only properties are left out entirely.
                if (property.CanRead)
                {
                    try
                    {
                        var propValue = property.GetValue(instance, null);
                        // Non-null class objects that are neither strings nor collections are
                        // expanded recursively.
                        if (propValue != null && !(propValue is System.Collections.IEnumerable) && propValue.GetType().IsClass && !(propValue is string))
                        {
                            // A nested object appears as Name.[Prop=..., Prop=...] using the same
                            // separator.
                            result.Add("{0}.[{1}]".F(property.Name, DumpPropertyValues(propValue, separator)));
                        }
                        else if (propValue is System.Collections.IEnumerable && propValue.GetType() != typeof(string))
                        {
                            // String elements appear as they are, without quotes; every other
                            // element is dumped inside braces. Elements are joined by a plain
                            // comma whatever the separator.
                            var listDump = string.Join(",",(propValue as System.Collections.IEnumerable).Cast<object>().Select(obj => obj is string ? obj : "{"+ DumpPropertyValues(obj, separator) +"}"));
                            result.Add(string.Format("{0}=[{1}]",property.Name, listDump));
                        }
                        else
                        {
                            // Strings are wrapped in single quotes, so a null string shows as ''.
                            // Other values, including null non-strings, use their default text, so
                            // a null int? prints "Name=".
                            result.Add(string.Format("{0}={1}", property.Name, (property.PropertyType == typeof(string))?string.Format("'{0}'",propValue):propValue));    
                        }
                        
                    }
                    catch(Exception e)
                    {
                        // A getter that throws, or an indexed property that GetValue cannot read
                        // without an index, is recorded with the exception message instead of
                        // aborting the dump.
                        result.Add(string.Format("{0}=*(CANNOT READ)*{1}", property.Name, e.Message));
                    }
                    
                }
            }
            // Entries follow the order GetProperties returns; an object with no readable
            // properties gives an empty string.
            return String.Join(separator, result.ToArray());
        }

        /// <summary>
        /// Prints the action's method name, runs it, and turns any exception into one line with its
        /// type and message. A failing command therefore returns to the prompt instead of ending
        /// the loop.
        /// </summary>
        private static void ExecuteWithConsole(Action action)
        {
            try
            {
                Console.WriteLine("Executing {0}",action.Method.Name);
                action();
            }
            catch(Exception e)
            {
                // Only the exception's type and message are printed, not the stack trace or any
                // inner exception.
                Console.WriteLine("{0}, {1}",e.GetType(),e.Message);
            }
        }

        private static void ExecuteWithConsole<T>(Action<T> action, T arg)
        {
            try
            {
                // A null argument prints as "Null"; otherwise its ToString text is shown, e.g.
                // "True" for getaccountinfo refresh.
                Console.WriteLine("Executing {0} with arg: {1}", action.Method.Name, arg==null?"Null":arg.ToString());
                action(arg);
            }
            catch (Exception e)
            {
                Console.WriteLine("{0}, {1}", e.GetType(), e.Message);
            }
        }
    }
}

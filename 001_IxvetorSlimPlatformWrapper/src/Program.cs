/*
 * Console entry point. The first argument picks a command: Wcf starts a host and blocks, while
 * Backup, Restore and EnumDataCatalog each build an engine, run it and dispose of it. The backup
 * and restore engines get console printers for their events before they execute. Any exception
 * from a command is caught, and the help text, the arguments and the exception are printed.
 */
using System;
using Ixvetor.SlimPlatform.Wrapper.Engines;
using Ixvetor.SlimPlatform.Wrapper.Shared.Commands;
using Ixvetor.SlimPlatform.Wrapper.Shared.Engines;


namespace Ixvetor.SlimPlatform.Wrapper
{
    class Program
    {
        static void Main(string[] args)
        {
            WriteActualCommandLineArguments(args);

            if (args.Length < 1)
            {
                WriteHelp();
                Console.Error.WriteLine("Inconsistent commandline arguments");
                return;
            }

            CommandTypes commandType;
            // The match ignores case, so "backup" and "BACKUP" both select Backup.
            if (!Enum.TryParse(args[0], true, out commandType))
            {
                WriteHelp();
                Console.Error.WriteLine("Unknown command type: {0}", args[0]);
            }

            try
            {
                switch (commandType)
                {
                    case CommandTypes.Wcf:
                        StartWCF();
                        break;
                    case CommandTypes.Unknown:
                        WriteHelp();
                        break;

                    case CommandTypes.Backup:
                        // The backup's settings are set in code below rather than read from args[1].
                        if (args.Length < 2)
                        {
                            WriteHelp();

                            Console.Error.WriteLine("Inconsistent commandline arguments");
                            break;
                        }
                        var backupCommand = new JalleroCommandBackup();
                        backupCommand.DataCatalogPath = @"D:\Temp\Jalderia3";
                        backupCommand.Volumes = new[] { "F", @"V" };
                        using (var backuper = new BackupEngine(backupCommand))
                        {
                            // Subscribing before ExecuteAsync lets the Started event and early
                            // messages reach the console.
                            SubscribeEngine(backuper);
                            Console.WriteLine("Backup handle: {0}", backuper.Handle);
                            Console.WriteLine("Backup Id: {0}", backuper.GetBackupId());

                            Console.WriteLine("Starting...");
                            // Wait blocks until the backup finishes; an exception from the task
                            // arrives wrapped in an AggregateException and is handled by the outer
                            // catch.
                            backuper.ExecuteAsync(System.Threading.CancellationToken.None).Wait();
                        }
                        break;

                    case CommandTypes.Restore:
                        if (args.Length < 2)
                        {
                            WriteHelp();

                            Console.Error.WriteLine("Inconsistent commandline arguments");
                            break;
                        }
                        // The restore's settings are read from the commands file in args[1].
                        using (var restorer = new RestoreEngine(args[1]))
                        {
                            SubscribeEngine(restorer);
                            Console.WriteLine("Recovery handle: {0}", restorer.Handle);

                            Console.WriteLine("Starting...");
                            restorer.ExecuteAsync(System.Threading.CancellationToken.None).Wait();
                        }
                        System.Diagnostics.Process.Start(@"F:\");
                        Console.ReadKey();
                        break;

                    case CommandTypes.EnumDataCatalog:
                        if (args.Length < 2)
                        {
                            WriteHelp();
                            Console.Error.WriteLine("Inconsistent commandline arguments");
                        }
                        var comData = new JalleroDataCatalogEnumeratorCommand() {DataCatalogPath = args[1]};
                        comData.LogFileName= @"D:\log.log";
                        // Counts the callbacks, so the first backup set prints as Item 0.
                        var itemNumber = 0;
                        using (var enumberer = new DataCatalogEnumeratorEngine(comData))
                        {
                            // The callback runs once per backup set the native side reports.
                            enumberer.EnumBackupSet(info =>
                            {
                                Console.WriteLine(@"---------- Item {0} --------------", itemNumber++);
                                Console.WriteLine(info);
                            });
                        }
                        // Waits for a key so the listing stays visible.
                        Console.ReadKey();
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();


                }
            }
            catch (Exception ex)
            {
                // Reprints the help and the arguments so the failing command line appears next to
                // the exception.
                WriteHelp();

                WriteActualCommandLineArguments(args);

                Console.Error.WriteLine(ex);
            }

        }

        /// <summary>
        /// Attaches a console printer to each of the five engine events; each line prints the event
        /// arguments with their label.
        /// </summary>
        private static void SubscribeEngine(CommonEngine engine)
        {
	        engine.Started += (o, eventArgs) => Console.WriteLine(@"Started: {0}", eventArgs);
	        engine.Message += (o, eventArgs) => Console.WriteLine(@"Message: {0}", eventArgs);
	        engine.Progress += (o, eventArgs) => Console.WriteLine(@"Progress: {0}", eventArgs);
	        engine.Error += (o, eventArgs) => Console.WriteLine(@"Error: {0}", eventArgs);
	        engine.Complete += (o, eventArgs) => Console.WriteLine(@"Complete: {0}", eventArgs);
        }

        private static void WriteActualCommandLineArguments(string[] args)
        {
            Console.Out.WriteLine(string.Join(" ", args));
        }

        private static void WriteHelp()
        {
            Console.Out.WriteLine("Usage: commandType commandFilePath");
            // Lists the command names from the enum, so the help text follows CommandTypes.
            Console.Out.WriteLine("commandType: {0}", string.Join(",", Enum.GetNames(typeof (CommandTypes))));
            Console.Out.WriteLine("commandFilePath: XML-formatted commands file path");

        }

        /// <summary>
        /// OpenHost starts the host, and Wait keeps the process running until the host stops.
        /// </summary>
        static void StartWCF()
        {
            var hostWrapper = new BaremetalBackupHost();
            hostWrapper.OpenHost();
            hostWrapper.Wait();
        }
    }
}

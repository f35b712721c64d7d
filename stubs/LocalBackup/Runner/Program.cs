// Stands for the local-backup ActiveX control's runner program (not available here), the program
// the control names as its BackupRunner and 027's TaskService schedules:
//     LocalBackupRunner.exe "<task name>" "<backup mode>" "<set file>"
// It backs up the set file's folders to the set's copy beside it, as the control does on the
// wizard's Finish: every file, or only what changed when the mode is incremental. No window.
// A set that cannot be read or copied ends it with the message and exit code 1.
using System;
using System.IO;
using LocalBackupLib;

namespace LocalBackupRunner
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: LocalBackupRunner.exe \"<task name>\" \"<backup mode>\" \"<set file>\"");
                return 2;
            }
            bool incremental = args[1] == "incremental";
            int copied;
            try
            {
                copied = LocalBackupSet.Backup(args[2], incremental);
            }
            catch (IOException e)
            {
                // A set file (or folder) that is not there fails the run with its message.
                Console.Error.WriteLine("{0}: {1}", args[0], e.Message);
                return 1;
            }
            Console.WriteLine("{0}: {1} backup of {2}: {3} file(s) copied to {4}",
                args[0], incremental ? "incremental" : "full", args[2], copied, LocalBackupSet.CopyFolder(args[2]));
            return 0;
        }
    }
}

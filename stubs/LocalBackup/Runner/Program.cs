// Stands for the local-backup ActiveX control's runner program (not available here), the program
// the control names as its BackupRunner and 027's TaskService schedules:
//     LocalBackupRunner.exe "<task name>" "<backup mode>" "<set file>"
// It backs up the set file's folders to the set's copy beside it, as the control does on the
// wizard's Finish: every file, or only what changed when the mode is incremental. No window.
using System;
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
            int copied = LocalBackupSet.Backup(args[2], incremental);
            Console.WriteLine("{0}: {1} backup of {2}: {3} file(s) copied to {4}",
                args[0], incremental ? "incremental" : "full", args[2], copied, LocalBackupSet.CopyFolder(args[2]));
            return 0;
        }
    }
}

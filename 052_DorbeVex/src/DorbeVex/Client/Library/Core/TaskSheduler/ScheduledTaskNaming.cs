/*
 * Builds scheduled-task names for Exchange and MS SQL jobs. A pattern method appends fixed text to
 * a base pattern, plus more text in advanced mode, and the matching name method fills that pattern
 * in with a backup set id through string.Format.
 */
namespace DorbeVex.Client.Library.Core.TaskSheduler
{
    public static class ScheduledTaskNaming
    {
        public static string GetExchangeTaskNamePattern(string baseNamePattern, bool advancedModeEnabled)
        {
            var temp = baseNamePattern + b.cd(-238312674);

            if (advancedModeEnabled)
            {
                // Both pattern methods append this same advanced-mode text, so only the text
                // appended first differs between the two kinds.
                temp = temp + b.cd(-238312476);
            }

            return temp;
        }

        public static string GetMsSqlTaskNamePattern(string baseNamePattern, bool advancedModeEnabled)
        {
            var temp = baseNamePattern + b.cd(-238312499);

            if (advancedModeEnabled)
            {
                temp = temp + b.cd(-238312476);
            }

            return temp;
        }

        public static string GetExchangeTaskName(string baseNamePattern, string backupSetId, bool advancedModeEnabled)
        {
            // The composed pattern is the format string, with backupSetId as argument 0, so braces
            // anywhere in it are read as format items.
            var res = string.Format(GetExchangeTaskNamePattern(baseNamePattern, advancedModeEnabled), backupSetId);

            return res;
        }

        public static string GetMsSqlTaskName(string baseNamePattern, string backupSetId, bool advancedModeEnabled)
        {
            var res = string.Format(GetMsSqlTaskNamePattern(baseNamePattern, advancedModeEnabled), backupSetId);

            return res;
        }
    }
}

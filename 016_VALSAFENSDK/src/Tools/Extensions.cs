using System;
using System.Linq;

using VALSAFEN.SDK.Contracts.DataContracts.Jobs;

namespace VALSAFEN.SDK.Tools
{
    public static partial class Extensions
    {
        #region Extensions

        /// <summary>
        /// A job is ready when Validate returns null, empty or whitespace text.
        /// </summary>
        public static bool IsReady(this JobContract jobContract)
        {
            return string.IsNullOrWhiteSpace(jobContract.Validate());
        }

        /// <summary>
        /// Runs the validators in array order and returns the first non-blank message, or null when
        /// every validator passes.
        /// </summary>
        public static string Validate(this JobContract jobContract)
        {
            // The seed returns null so the first validator always runs; each link calls the next
            // validator only when the earlier chain gave a blank message.
            var valerr = validators.Aggregate(new Func<JobContract, string>((JobContract jc) => null), (f, n) => jc =>
            {
                // The chain passes the outer jobContract rather than the lambda argument, and both
                // are the same object here.
                var e = f(jobContract);
                return string.IsNullOrWhiteSpace(e) ? n(jc) : e;
            })(jobContract);
            return valerr;
        }

        #endregion
    }

    partial class Extensions
    {
        #region fields

        /// <summary>
        /// Order sets which message wins when several validators fail.
        /// </summary>
        static readonly Func<JobContract, string>[] validators = 
        {
            ValidateOnlineBackupJob,
            ValidateImageStreamBackupJob,
            ValidateCommonBackupJob,
            ValidateRecoveryJob
        };

        #endregion

        #region Private

        /// <summary>
        /// Gives null for any other job type; for an image stream job, a blank or null Id yields
        /// the message.
        /// </summary>
        private static string ValidateImageStreamBackupJob(JobContract jobContract)
        {
            // NotDefaults returns null for a null Id, and Check then gives its default null, so
            // a null Id is tested before that chain runs.
            return jobContract is ImageStreamBackupJobContract
                ? (((ImageStreamBackupJobContract)jobContract).Id == null
                    ? "ImageStreamJobContract.Id must be defined"
                    : ((ImageStreamBackupJobContract)jobContract).Id.NotDefaults().Check(x => string.IsNullOrWhiteSpace(x) ? "ImageStreamJobContract.Id must be defined" : null))
                : null;
        }

        /// <summary>
        /// An online backup job holds nothing of its own to check (IgnorePolicy is a flag); its
        /// common backup fields are checked by ValidateCommonBackupJob.
        /// </summary>
        private static string ValidateOnlineBackupJob(JobContract jobContract)
        {
            return null;
        }

        /// <summary>
        /// Gives null for any other job type; a backup job needs the WindowsUser and
        /// CallingProcessName that its contract marks as required.
        /// </summary>
        private static string ValidateCommonBackupJob(JobContract jobContract)
        {
            var backupJob = jobContract as BackupJobContract;
            if (backupJob == null)
                return null;
            if (string.IsNullOrWhiteSpace(backupJob.WindowsUser))
                return "BackupJobContract.WindowsUser must be defined";
            return string.IsNullOrWhiteSpace(backupJob.CallingProcessName) ? "BackupJobContract.CallingProcessName must be defined" : null;
        }

        /// <summary>
        /// Gives null for any other job type; a recovery job needs at least one item.
        /// </summary>
        private static string ValidateRecoveryJob(JobContract jobContract)
        {
            return jobContract is RecoveryJobContract
                ? ((RecoveryJobContract)jobContract).Items.EvalIf(x => x == null || x.Length == 0, x => "RecoveryJobContract.Items must be defined")
                : null;
        }

        #endregion
    }
}

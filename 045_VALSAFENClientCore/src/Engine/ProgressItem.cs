/*
 * Mutable progress report handed to listeners. Its two subclasses differ only in equality: one
 * compares by source path, the other by a separate identifier. This lets a HashSet or Dictionary
 * treat repeated reports for the same work as one key, with the latest report carrying the current
 * values.
 */
using System;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.Helpers;

namespace VALSAFEN.Client.Core.Engine
{
    internal class ProgressItem : IProgressItem
    {
        /// <summary>
        /// Leaves OperationName null, Progress at its default and ProgressUnit at Size, the enum's
        /// first member.
        /// </summary>
        public ProgressItem(string sourcePath)
        {
            SourcePath = sourcePath;
        }

        /// <summary>
        /// Turns value out of totalValue into a Percentage through Percentage.From.
        /// </summary>
        public ProgressItem(string sourcePath, string operationName, long value, long totalValue)
            : this(sourcePath, operationName, Percentage.From(value, totalValue))
        {
        }

        public ProgressItem(string sourcePath, string operationName, Percentage progress)
        {
            SourcePath = sourcePath;
            OperationName = operationName;
            Progress = progress;
            // Size is set explicitly; a report that counts files must set ProgressUnit to File
            // afterwards.
            ProgressUnit = ProgressUnit.Size;
        }

        public ProgressItemOperation Operation { get; set; }

        public string SourcePath { get; }

        public string OperationName { get; set; }

        public Percentage Progress { get; set; }

        public Exception Exception { get; set; }

        public bool IsCancelled { get; set; }

        public bool IsCompleted { get; set; }

        public ProgressUnit ProgressUnit { get; set; }
    }

    internal class ProgressItemBySource : ProgressItem
    {
        public ProgressItemBySource(string sourcePath)
            : base(sourcePath)
        {
        }

        public ProgressItemBySource(string source, string operation, long value, long totalValue)
            : base(source, operation, value, totalValue)
        {
        }

        public ProgressItemBySource(string source, string operation, Percentage percent)
            : base(source, operation, percent)
        {
        }

        #region Equality Stuff

        /// <summary>
        /// A null argument or one of another type becomes null through the as cast and compares
        /// unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            // If parameter is null return false.
            return this.Equals(obj as ProgressItemBySource);
        }

        public bool Equals(ProgressItemBySource other)
        {
            if (other == null)
            {
                return false;
            }

            if (object.ReferenceEquals(this, other))
                return true;

            // String == compares ordinally and case-sensitively, so two paths that differ only in
            // letter case are different items.
            return this.SourcePath == other.SourcePath;
        }

        public override int GetHashCode()
        {
            // Hashes the same SourcePath that Equals compares, so equal items land in the same
            // hash bucket.
            return SourcePath.GetHashCode();
        }

        #endregion
    }

    internal class ProgressItemByIdentifier : ProgressItem
    {
        private readonly string compareID;

        public ProgressItemByIdentifier(string compareID, string sourcePath)
            : base(sourcePath)
        {
            this.compareID = compareID;
        }

        /// <summary>
        /// This constructor throws on a null compareID, passing the parameter name as the message.
        /// </summary>
        public ProgressItemByIdentifier(string compareID, string sourcePath, string operationName, Percentage progress)
            : base(sourcePath, operationName, progress)
        {
            if (compareID == null)
            {
                throw new System.ArgumentException("compareID");
            }

            this.compareID = compareID;
        }

        #region Equality Stuff

        public override bool Equals(object obj)
        {
            // If parameter is null return false.
            return this.Equals(obj as ProgressItemByIdentifier);
        }

        public bool Equals(ProgressItemByIdentifier other)
        {
            if (other == null)
            {
                return false;
            }

            if (object.ReferenceEquals(this, other))
                return true;

            // Only the identifier counts: two reports for different source paths but the same
            // identifier are equal.
            return this.compareID == other.compareID;
        }

        public override int GetHashCode()
        {
            return this.compareID.GetHashCode();
        }

        #endregion
    }
}
